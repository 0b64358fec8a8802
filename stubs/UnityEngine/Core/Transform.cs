// Stand-in for the Unity engine (UnityEngine.Transform): plain hierarchy with local/world position, rotation and scale; no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children_ = new List<Transform>();
        internal Vector3 localPosition_ = Vector3.zero;
        internal Quaternion localRotation_ = Quaternion.identity;
        internal Vector3 localScale_ = Vector3.one;

        protected Transform()
        {
        }

        // ---- local ----

        public Vector3 localPosition
        {
            get { return localPosition_; }
            set { localPosition_ = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotation_; }
            set { localRotation_ = value; }
        }

        public Vector3 localScale
        {
            get { return localScale_; }
            set { localScale_ = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation_.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        // ---- world ----

        public Vector3 position
        {
            get { return parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_); }
            set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation_ : parent_.rotation * localRotation_; }
            set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies the local scales axis by axis up the parent chain and ignores rotations
            // between levels, unlike Unity, which derives lossyScale from the world matrix, so the
            // two differ under a rotated parent with non-uniform scale.
            get { return parent_ == null ? localScale_ : Vector3.Scale(parent_.lossyScale, localScale_); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var local = Matrix4x4.TRS(localPosition_, localRotation_, localScale_);
                return parent_ == null ? local : parent_.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 position)
        {
            for (var t = this; t != null; t = t.parent_)
            {
                position = t.localRotation_ * Vector3.Scale(t.localScale_, position) + t.localPosition_;
            }
            return position;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var chain = Chain();
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                var t = chain[i];
                position = Divide(Quaternion.Inverse(t.localRotation_) * (position - t.localPosition_), t.localScale_);
            }
            return position;
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            var chain = Chain();
            for (int i = chain.Count - 1; i >= 0; i--)
            {
                var t = chain[i];
                vector = Divide(Quaternion.Inverse(t.localRotation_) * vector, t.localScale_);
            }
            return vector;
        }

        List<Transform> Chain()
        {
            var chain = new List<Transform>();
            for (var t = this; t != null; t = t.parent_)
            {
                chain.Add(t);
            }
            return chain;
        }

        static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        // ---- movement ----

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation_ * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return parent_; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.parent_ != null)
                {
                    t = t.parent_;
                }
                return t;
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parent_))
            {
                return;
            }
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of " + name + " to one of its own children.");
                return;
            }
            var go = gameObject_;
            bool wasActive = go.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (parent_ != null)
            {
                parent_.children_.Remove(this);
            }
            parent_ = parent;
            if (parent != null)
            {
                parent.children_.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale_ = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            PlayerLoop.OnParentChanged(go, wasActive);
        }

        public int childCount
        {
            get { return children_.Count; }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children_.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children_[index];
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, because the stub keeps no list of
            // root objects; in Unity, SetSiblingIndex also reorders root objects in the scene.
            if (parent_ == null)
            {
                return;
            }
            var list = parent_.children_;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            // Like SetSiblingIndex, this does nothing for a root transform in this stub, while
            // Unity moves a root object to the end of the scene's root list.
            if (parent_ != null)
            {
                SetSiblingIndex(parent_.children_.Count - 1);
            }
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parent_)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        // Finds a child by name or by a path "a/b/c"; inactive children are found too.
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform found = null;
                foreach (var c in t.children_)
                {
                    if (c.gameObject_.name_ == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        [Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public IEnumerator GetEnumerator()
        {
            return children_.ToArray().GetEnumerator();
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
