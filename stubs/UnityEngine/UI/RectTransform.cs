// Stand-in for the Unity engine (UnityEngine.RectTransform, DrivenTransformProperties, DrivenRectTransformTracker): plain rect math, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// A Transform with a rectangle. The rect's size is the parent's rect size times (anchorMax - anchorMin)
    /// plus sizeDelta; its pivot sits at anchoredPosition from the anchor reference point (the point between
    /// the anchors, placed by the pivot). anchoredPosition is kept in localPosition, so moving the transform
    /// moves the rect. A root canvas's rect covers the screen.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
        }

        Vector2 anchorMin_ = new Vector2(0.5f, 0.5f);
        Vector2 anchorMax_ = new Vector2(0.5f, 0.5f);
        Vector2 sizeDelta_ = new Vector2(100f, 100f);
        Vector2 pivot_ = new Vector2(0.5f, 0.5f);

        RectTransform()
        {
        }

        public Rect rect
        {
            get
            {
                var size = Size();
                return new Rect(-pivot_.x * size.x, -pivot_.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMin_; }
            set { SetLayout(value, anchorMax_, pivot_, sizeDelta_); }
        }

        public Vector2 anchorMax
        {
            get { return anchorMax_; }
            set { SetLayout(anchorMin_, value, pivot_, sizeDelta_); }
        }

        public Vector2 pivot
        {
            get { return pivot_; }
            set { SetLayout(anchorMin_, anchorMax_, value, sizeDelta_); }
        }

        public Vector2 sizeDelta
        {
            get { return sizeDelta_; }
            set { SetLayout(anchorMin_, anchorMax_, pivot_, value); }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>Lower-left corner of the rect relative to the lower-left anchor.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta_, pivot_); }
            set
            {
                var offset = value - offsetMin;
                var position = anchoredPosition;
                sizeDelta = sizeDelta_ - offset;
                anchoredPosition = position + Vector2.Scale(offset, Vector2.one - pivot_);
            }
        }

        /// <summary>Sets the size along one axis, keeping the anchors (sizeDelta absorbs the difference).</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var delta = sizeDelta_;
            delta[i] = size - ParentSize()[i] * (anchorMax_[i] - anchorMin_[i]);
            sizeDelta = delta;
        }

        /// <summary>Anchors the rect to one edge of the parent, inset from it, with the given size.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int i = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;

            var min = anchorMin_;
            var max = anchorMax_;
            var delta = sizeDelta_;
            min[i] = anchor;
            max[i] = anchor;
            delta[i] = size;
            var position = anchoredPosition;
            SetLayout(min, max, pivot_, delta);

            position[i] = fromEnd ? -inset - size * (1f - pivot_[i]) : inset + size * pivot_[i];
            anchoredPosition = position;
        }

        /// <summary>The rect's corners in local space: lower-left, upper-left, upper-right, lower-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
                return;
            }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        /// <summary>The rect's corners in world space, in the order of GetLocalCorners.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        // ---- the rect math ----

        Vector2 Size()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && canvas.isRootCanvas)
            {
                // A screen-space root canvas is driven to the screen's size.
                return new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
            }
            return ParentSize() * (anchorMax_ - anchorMin_) + sizeDelta_;
        }

        Vector2 ParentSize()
        {
            var parentRect = parent as RectTransform;
            return parentRect == null ? Vector2.zero : parentRect.rect.size;
        }

        Vector2 AnchorReference()
        {
            var parentRect = parent as RectTransform;
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            var r = parentRect.rect;
            var t = new Vector2(anchorMin_.x + (anchorMax_.x - anchorMin_.x) * pivot_.x, anchorMin_.y + (anchorMax_.y - anchorMin_.y) * pivot_.y);
            return new Vector2(r.x + r.width * t.x, r.y + r.height * t.y);
        }

        /// <summary>
        /// Changes anchors, pivot and size keeping the anchoredPosition of this rect and of the rects
        /// below it (as Unity keeps them when a parent changes), and tells the UI components when sizes changed.
        /// </summary>
        void SetLayout(Vector2 min, Vector2 max, Vector2 pivot, Vector2 size)
        {
            if (min.Equals(anchorMin_) && max.Equals(anchorMax_) && pivot.Equals(pivot_) && size.Equals(sizeDelta_))
            {
                return;
            }
            var before = rect.size;
            var kept = new List<KeyValuePair<RectTransform, Vector2>>();
            CollectPositions(this, kept);
            anchorMin_ = min;
            anchorMax_ = max;
            pivot_ = pivot;
            sizeDelta_ = size;
            foreach (var p in kept)
            {
                p.Key.anchoredPosition = p.Value;
            }
            if (!rect.size.Equals(before))
            {
                SendDimensionsChanged();
            }
        }

        static void CollectPositions(RectTransform rt, List<KeyValuePair<RectTransform, Vector2>> kept)
        {
            kept.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
            for (int i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i) as RectTransform;
                if (child != null)
                {
                    CollectPositions(child, kept);
                }
            }
        }

        /// <summary>Sends OnRectTransformDimensionsChange to this object's UI components and to the children whose size follows it.</summary>
        internal void SendDimensionsChanged()
        {
            foreach (var c in GetComponents<UIBehaviour>())
            {
                if (c.isActiveAndEnabled)
                {
                    c.SendRectTransformDimensionsChange();
                }
            }
            for (int i = 0; i < childCount; i++)
            {
                var child = GetChild(i) as RectTransform;
                if (child != null && (child.anchorMin_ != child.anchorMax_))
                {
                    child.SendDimensionsChanged();
                }
            }
        }
    }

    /// <summary>Which properties of a RectTransform a layout controller drives.</summary>
    [Flags]
    public enum DrivenTransformProperties
    {
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        AnchoredPosition = AnchoredPositionX | AnchoredPositionY,
        AnchorMin = AnchorMinX | AnchorMinY,
        AnchorMax = AnchorMaxX | AnchorMaxY,
        Anchors = AnchorMin | AnchorMax,
        SizeDelta = SizeDeltaX | SizeDeltaY,
    }

    /// <summary>
    /// Marks RectTransform properties as driven by a layout controller. Only the editor locks driven
    /// properties, so in a running game (and in the stand-in) it has no effect.
    /// </summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
