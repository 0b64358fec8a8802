// Stand-in for the Unity engine UI (UnityEngine.UI.ILayoutElement, ILayoutController, ILayoutGroup, LayoutGroup, LayoutRebuilder): real layout of children.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something that reports the sizes it wants to the layout system.</summary>
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();

        void CalculateLayoutInputVertical();

        float minWidth { get; }

        float preferredWidth { get; }

        float flexibleWidth { get; }

        float minHeight { get; }

        float preferredHeight { get; }

        float flexibleHeight { get; }
    }

    /// <summary>Something that sets rect sizes and positions; horizontal first, then vertical.</summary>
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    /// <summary>A controller that lays out its children.</summary>
    public interface ILayoutGroup : ILayoutController
    {
    }

    /// <summary>
    /// Base of the layout groups: collects the active RectTransform children (rectChildren), reports
    /// its min/preferred/flexible size from what the derived class computes, and places children with
    /// SetChildAlongAxis. A change (a property, a child added or removed, the rect's size) queues a
    /// rebuild that runs in the frame's canvas update.
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        static readonly List<LayoutGroup> enabled_ = new List<LayoutGroup>();

        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();

        [SerializeField]
        protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        [System.NonSerialized]
        RectTransform rect_;

        protected DrivenRectTransformTracker m_Tracker;

        Vector2 totalMinSize_ = Vector2.zero;
        Vector2 totalPreferredSize_ = Vector2.zero;
        Vector2 totalFlexibleSize_ = Vector2.zero;

        [System.NonSerialized]
        List<RectTransform> rectChildren_ = new List<RectTransform>();

        int childSignature_;

        protected LayoutGroup()
        {
            if (m_Padding == null)
            {
                m_Padding = new RectOffset();
            }
        }

        public RectOffset padding
        {
            get { return m_Padding; }
            set { SetProperty(ref m_Padding, value); }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { SetProperty(ref m_ChildAlignment, value); }
        }

        protected RectTransform rectTransform
        {
            get
            {
                if (rect_ == null)
                {
                    rect_ = GetComponent<RectTransform>();
                }
                return rect_;
            }
        }

        /// <summary>The children laid out: active, with a RectTransform, in sibling order.</summary>
        protected List<RectTransform> rectChildren
        {
            get { return rectChildren_; }
        }

        /// <summary>Collects rectChildren; derived classes then compute the horizontal sizes.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren_.Clear();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                var child = rectTransform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                rectChildren_.Add(child);
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();

        public virtual float minWidth
        {
            get { return GetTotalMinSize(0); }
        }

        public virtual float preferredWidth
        {
            get { return GetTotalPreferredSize(0); }
        }

        public virtual float flexibleWidth
        {
            get { return GetTotalFlexibleSize(0); }
        }

        public virtual float minHeight
        {
            get { return GetTotalMinSize(1); }
        }

        public virtual float preferredHeight
        {
            get { return GetTotalPreferredSize(1); }
        }

        public virtual float flexibleHeight
        {
            get { return GetTotalFlexibleSize(1); }
        }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected float GetTotalMinSize(int axis)
        {
            return totalMinSize_[axis];
        }

        protected float GetTotalPreferredSize(int axis)
        {
            return totalPreferredSize_[axis];
        }

        protected float GetTotalFlexibleSize(int axis)
        {
            return totalFlexibleSize_[axis];
        }

        /// <summary>
        /// Where the children's block starts along an axis (from the left, or from the top), so that a
        /// block of the given size sits in the padded rect as childAlignment says.
        /// </summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float available = rectTransform.rect.size[axis];
            float surplus = available - required;
            return (axis == 0 ? padding.left : padding.top) + surplus * GetAlignmentOnAxis(axis);
        }

        /// <summary>0 for left/top, 0.5 for centre, 1 for right/bottom.</summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            int a = (int)childAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        /// <summary>Records the group's min, preferred and flexible size along an axis (read through ILayoutElement).</summary>
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            totalMinSize_[axis] = totalMin;
            totalPreferredSize_[axis] = totalPreferred;
            totalFlexibleSize_[axis] = totalFlexible;
        }

        /// <summary>Places and sizes a child along an axis: pos from the left (axis 0) or top (axis 1) edge.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors
                | (axis == 0
                    ? DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.SizeDeltaX
                    : DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.SizeDeltaY));
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }

        /// <summary>True when the parent is not itself a layout group.</summary>
        protected bool isRootLayoutGroup
        {
            get
            {
                var parent = transform.parent;
                return parent == null || parent.GetComponent(typeof(ILayoutGroup)) == null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabled_.Add(this);
            childSignature_ = ChildSignature();
            SetDirty();
        }

        protected override void OnDisable()
        {
            enabled_.Remove(this);
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (isRootLayoutGroup)
            {
                SetDirty();
            }
        }

        /// <summary>Called when children are added, removed or (de)activated.</summary>
        protected virtual void OnTransformChildrenChanged()
        {
            SetDirty();
        }

        /// <summary>Sets a property and queues a rebuild when the value changed.</summary>
        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return;
            }
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        int ChildSignature()
        {
            // The active children, in order: changes when one is added, removed, moved or (de)activated.
            int h = 17;
            var rt = rectTransform;
            if (rt == null)
            {
                return h;
            }
            for (int i = 0; i < rt.childCount; i++)
            {
                var child = rt.GetChild(i);
                h = h * 31 + (child.gameObject.activeSelf ? child.GetHashCode() : 0);
            }
            return h * 31 + rt.childCount;
        }

        /// <summary>Unity tells a group when its children change; the stand-in looks before each canvas update.</summary>
        internal static void CheckChildrenOfAll()
        {
            foreach (var group in enabled_.ToArray())
            {
                if (group == null)
                {
                    enabled_.Remove(group);
                    continue;
                }
                int signature = group.ChildSignature();
                if (signature != group.childSignature_)
                {
                    group.childSignature_ = signature;
                    group.OnTransformChildrenChanged();
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the layout of a tree of RectTransforms: the sizes are gathered bottom-up
    /// (CalculateLayoutInputHorizontal), then set top-down (SetLayoutHorizontal), then the same for
    /// the vertical axis.
    /// </summary>
    public class LayoutRebuilder : ICanvasElement
    {
        readonly RectTransform root_;

        LayoutRebuilder(RectTransform root)
        {
            root_ = root;
        }

        public Transform transform
        {
            get { return root_; }
        }

        public bool IsDestroyed()
        {
            return root_ == null;
        }

        public void LayoutComplete()
        {
        }

        public void GraphicUpdateComplete()
        {
        }

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.Layout)
            {
                Layout(root_);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as LayoutRebuilder;
            return other != null && ReferenceEquals(other.root_, root_);
        }

        public override int GetHashCode()
        {
            return root_ == null ? 0 : root_.GetHashCode();
        }

        /// <summary>
        /// Queues a rebuild of the layout that the rect belongs to: the outermost chain of layout
        /// groups above it, or the rect itself when it is a layout controller. Runs in the frame's canvas update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null)
            {
                return;
            }
            var root = rect;
            for (var parent = rect.parent as RectTransform; parent != null; parent = parent.parent as RectTransform)
            {
                if (!HasActive<ILayoutGroup>(parent))
                {
                    break;
                }
                root = parent;
            }
            if (root == rect && !HasActive<ILayoutController>(rect))
            {
                return;
            }
            CanvasUpdateRegistry.TryRegisterCanvasElementForLayoutRebuild(new LayoutRebuilder(root));
        }

        static void Layout(RectTransform root)
        {
            if (root == null)
            {
                return;
            }
            Calculate(root, e => e.CalculateLayoutInputHorizontal());
            Control(root, c => c.SetLayoutHorizontal());
            Calculate(root, e => e.CalculateLayoutInputVertical());
            Control(root, c => c.SetLayoutVertical());
        }

        static bool HasActive<T>(RectTransform rect) where T : class
        {
            return Active<T>(rect).Count > 0;
        }

        static List<T> Active<T>(RectTransform rect) where T : class
        {
            var list = new List<T>();
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return list;
            }
            foreach (var c in rect.GetComponents<Component>())
            {
                var t = c as T;
                var b = c as Behaviour;
                if (t != null && (b == null || b.isActiveAndEnabled))
                {
                    list.Add(t);
                }
            }
            return list;
        }

        static void Calculate(RectTransform rect, System.Action<ILayoutElement> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }
            // Children first: a group's size depends on its children's sizes.
            if (HasActive<ILayoutGroup>(rect))
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    Calculate(rect.GetChild(i) as RectTransform, action);
                }
            }
            foreach (var e in Active<ILayoutElement>(rect))
            {
                action(e);
            }
        }

        static void Control(RectTransform rect, System.Action<ILayoutController> action)
        {
            if (rect == null || !rect.gameObject.activeInHierarchy)
            {
                return;
            }
            var controllers = Active<ILayoutController>(rect);
            // Self controllers (fitters) first, then the group that places the children.
            foreach (var c in controllers)
            {
                if (!(c is ILayoutGroup))
                {
                    action(c);
                }
            }
            foreach (var c in controllers)
            {
                if (c is ILayoutGroup)
                {
                    action(c);
                }
            }
            if (controllers.Count > 0)
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    Control(rect.GetChild(i) as RectTransform, action);
                }
            }
        }
    }
}
