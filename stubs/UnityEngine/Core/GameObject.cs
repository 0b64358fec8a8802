// Stand-in for the Unity engine (UnityEngine.GameObject): components, active state, tag, lookup; plain, no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components_ = new List<Component>();
        internal Transform transform_;
        internal bool activeSelf_ = true;
        internal bool dontDestroyOnLoad_;
        // Part of a loaded prefab (a Resources asset): never in the scene, never gets Awake.
        internal bool isAsset_;
        string tag_ = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(typeof(Transform), name)
        {
        }

        // A GameObject whose transform is of the given type (RectTransform for copies of UI objects).
        internal static GameObject Create(string name, Type transformType)
        {
            return new GameObject(transformType, name);
        }

        GameObject(Type transformType, string name)
        {
            name_ = name;
            isAsset_ = PlayerLoop.buildingAssets_ > 0;
            transform_ = (Transform)Activator.CreateInstance(transformType, true);
            transform_.gameObject_ = this;
            components_.Add(transform_);
            PlayerLoop.Register(this);
        }

        public Transform transform
        {
            get { return transform_; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool isStatic { get; set; }

        /// <summary>
        /// Any tag string is accepted here, and null or empty becomes Untagged, while Unity rejects
        /// a tag not defined in its tag manager with an error.
        /// </summary>
        public string tag
        {
            get { return tag_; }
            set { tag_ = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// This is a plain string compare, while Unity also logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag)
        {
            return tag_ == tag;
        }

        public bool activeSelf
        {
            get { return activeSelf_; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset_ || destroyed_)
                {
                    return false;
                }
                for (var t = transform_; t != null; t = t.parent_)
                {
                    if (!t.gameObject_.activeSelf_)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get { return activeInHierarchy; }
            set { SetActive(value); }
        }

        /// <summary>
        /// A destroyed object is skipped silently here, while in Unity calling SetActive on a
        /// destroyed GameObject throws MissingReferenceException.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf_ == value || destroyed_)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf_ = value;
            PlayerLoop.OnActiveChanged(this, was);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return PlayerLoop.AddComponent(this, componentType);
        }

        static bool Matches(Component c, Type type)
        {
            return type.IsInstanceOfType(c) && !c.destroyed_;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components_)
            {
                if (Matches(c, type))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (var c in components_)
            {
                if (!c.destroyed_ && (c.GetType().Name == type || c.GetType().FullName == type))
                {
                    return c;
                }
            }
            return null;
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in components_)
            {
                if (Matches(c, type))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents<T>(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components_)
            {
                if (Matches(c, typeof(T)))
                {
                    results.Add((T)(object)c);
                }
            }
        }

        // Depth first, this object first; inactive objects are skipped unless asked for.
        internal void CollectInChildren(Type type, bool includeInactive, List<Component> result, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (var c in components_)
            {
                if (Matches(c, type))
                {
                    result.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (var child in transform_.children_.ToArray())
            {
                child.gameObject_.CollectInChildren(type, includeInactive, result, firstOnly);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren<T>(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            foreach (var c in list)
            {
                results.Add((T)(object)c);
            }
        }

        public Component GetComponentInParent(Type type)
        {
            for (var t = transform_; t != null; t = t.parent_)
            {
                if (!t.gameObject_.activeInHierarchy)
                {
                    continue;
                }
                var c = t.gameObject_.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = transform_; t != null; t = t.parent_)
            {
                if (!includeInactive && !t.gameObject_.activeInHierarchy)
                {
                    continue;
                }
                list.AddRange(t.gameObject_.GetComponents(type));
            }
            return list.ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var c in GetComponentsInParent(typeof(T), includeInactive))
            {
                results.Add((T)(object)c);
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            bool received = Send(methodName);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            bool received = false;
            for (var t = transform_; t != null; t = t.parent_)
            {
                received |= t.gameObject_.Send(methodName);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Calls the method on every MonoBehaviour of this object; true if one had it.
        bool Send(string methodName)
        {
            bool received = false;
            foreach (var c in components_.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                MethodInfo m = PlayerLoop.FindMessage(mb.GetType(), methodName, -1);
                if (m == null)
                {
                    continue;
                }
                received = true;
                PlayerLoop.Call(mb, m, m.GetParameters().Length == 0 ? null : new object[] { null });
            }
            return received;
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in PlayerLoop.AllObjects())
            {
                if (!go.activeInHierarchy || go.name_ != first)
                {
                    continue;
                }
                if (name.StartsWith("/") && go.transform_.parent_ != null)
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                var t = go.transform_.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject_.activeInHierarchy)
                {
                    return t.gameObject_;
                }
            }
            return null;
        }
    }
}
