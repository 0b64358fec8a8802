// Stand-in for the Unity engine UI (UnityEngine.UI.ScrollRect): drags and inertia move the content rect; plain, draws nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Moves its content (a RectTransform inside the viewport) by drags. After a drag the content keeps
    /// its velocity, slowing by decelerationRate per second (inertia); Elastic content dragged past its
    /// edges springs back in about elasticity seconds.
    /// The normalized positions are 0 at the left/bottom end of the content and 1 at the right/top end.
    /// onValueChanged gets the normalized position after each frame the content moved.
    /// </summary>
    [SelectionBase]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Has no Clamped member, unlike Unity's ScrollRect.MovementType, which also has Clamped =
        /// 2.
        /// </summary>
        public enum MovementType
        {
            Unrestricted = 0,
            Elastic = 1,
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        /// <summary>
        /// Unlike Unity's ScrollRect, this one has no scrollbar fields and no scrollSensitivity,
        /// does not implement IScrollHandler (so the mouse wheel never moves it) and exposes
        /// horizontal, vertical, elasticity, inertia and decelerationRate as no public properties.
        /// </summary>
        [SerializeField]
        RectTransform m_Content;

        [SerializeField]
        bool m_Horizontal = true;

        [SerializeField]
        bool m_Vertical = true;

        [SerializeField]
        MovementType m_MovementType = MovementType.Elastic;

        [SerializeField]
        float m_Elasticity = 0.1f;

        [SerializeField]
        bool m_Inertia = true;

        [SerializeField]
        float m_DecelerationRate = 0.135f;

        [SerializeField]
        RectTransform m_Viewport;

        [SerializeField]
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 velocity_;
        bool dragging_;
        Vector2 pointerStartLocal_;
        Vector2 contentStartPosition_;
        Vector2 prevPosition_;
        bool hasPrev_;

        protected ScrollRect()
        {
        }

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); }
            set { m_OnValueChanged = value; }
        }

        /// <summary>Content speed in canvas units per second.</summary>
        public Vector2 velocity
        {
            get { return velocity_; }
            set { velocity_ = value; }
        }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public void StopMovement()
        {
            velocity_ = Vector2.zero;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        // ---- pointer handlers ----

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            velocity_ = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            // Passes a null camera where Unity passes eventData.pressEventCamera, so pointer
            // positions map correctly only on screen-space overlay canvases; OnDrag does the same.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out pointerStartLocal_);
            contentStartPosition_ = m_Content.anchoredPosition;
            dragging_ = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging_ || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out local))
            {
                return;
            }
            var position = contentStartPosition_ + (local - pointerStartLocal_);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            // Unity instead subtracts a RubberDelta of the overshoot, a resistance that grows with
            // the overshoot relative to the view size, rather than this fixed half.
            if (m_MovementType == MovementType.Elastic)
            {
                // Past an edge the content follows the finger at half the distance.
                position += offset * 0.5f;
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            dragging_ = false;
        }

        // ---- per frame ----

        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (!dragging_ && (offset != Vector2.zero || velocity_ != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = velocity_[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, Mathf.Infinity, dt);
                        if (Mathf.Abs(speed) < 1f)
                        {
                            speed = 0f;
                        }
                        velocity_[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        float v = velocity_[axis] * Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(v) < 1f)
                        {
                            v = 0f;
                        }
                        velocity_[axis] = v;
                        position[axis] += v * dt;
                    }
                    else
                    {
                        velocity_[axis] = 0f;
                    }
                }
                SetContentAnchoredPosition(position);
            }

            if (dragging_ && m_Inertia && dt > 0f && hasPrev_)
            {
                var frameVelocity = (m_Content.anchoredPosition - prevPosition_) / dt;
                velocity_ = Vector2.Lerp(velocity_, frameVelocity, dt * 10f);
            }

            var now = m_Content.anchoredPosition;
            if (hasPrev_ && !now.Equals(prevPosition_))
            {
                onValueChanged.Invoke(normalizedPosition);
            }
            prevPosition_ = now;
            hasPrev_ = true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            hasPrev_ = false;
        }

        protected override void OnDisable()
        {
            dragging_ = false;
            velocity_ = Vector2.zero;
            base.OnDisable();
        }

        // ---- content bounds ----

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
            {
                position.x = m_Content.anchoredPosition.x;
            }
            if (!m_Vertical)
            {
                position.y = m_Content.anchoredPosition.y;
            }
            if (!position.Equals(m_Content.anchoredPosition))
            {
                m_Content.anchoredPosition = position;
            }
        }

        /// <summary>The content's rect in the view's local space (min, max).</summary>
        void ContentBounds(out Vector2 min, out Vector2 max)
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var view = viewRect;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                Vector2 p = view.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            Vector2 cmin, cmax;
            ContentBounds(out cmin, out cmax);
            var view = viewRect.rect;
            float contentSize = cmax[axis] - cmin[axis];
            float viewSize = view.size[axis];
            float viewMin = view.min[axis];
            if (contentSize <= viewSize)
            {
                return viewMin > cmin[axis] ? 1f : 0f;
            }
            return (viewMin - cmin[axis]) / (contentSize - viewSize);
        }

        /// <summary>
        /// Unity first forces any pending layout rebuild and refreshes its bounds here; this stub
        /// reads the content's current corners as they are, so a layout not yet rebuilt gives
        /// positions from the old rects.
        /// </summary>
        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            Vector2 cmin, cmax;
            ContentBounds(out cmin, out cmax);
            var view = viewRect.rect;
            float hidden = (cmax[axis] - cmin[axis]) - view.size[axis];
            float wantedMin = view.min[axis] - value * hidden;
            var local = m_Content.localPosition;
            float newLocal = local[axis] + wantedMin - cmin[axis];
            if (Mathf.Abs(local[axis] - newLocal) > 0.01f)
            {
                local[axis] = newLocal;
                m_Content.localPosition = local;
                velocity_[axis] = 0f;
            }
        }

        /// <summary>
        /// How far the content (moved by delta) must move back to cover the view. Content smaller than
        /// the view counts as view-sized around its pivot.
        /// </summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || m_Content == null)
            {
                return offset;
            }
            Vector2 cmin, cmax;
            ContentBounds(out cmin, out cmax);
            var view = viewRect.rect;
            for (int axis = 0; axis < 2; axis++)
            {
                if ((axis == 0 && !m_Horizontal) || (axis == 1 && !m_Vertical))
                {
                    continue;
                }
                float excess = view.size[axis] - (cmax[axis] - cmin[axis]);
                if (excess > 0f)
                {
                    cmin[axis] -= excess * m_Content.pivot[axis];
                    cmax[axis] += excess * (1f - m_Content.pivot[axis]);
                }
                float min = cmin[axis] + delta[axis];
                float max = cmax[axis] + delta[axis];
                if (min > view.min[axis])
                {
                    offset[axis] = view.min[axis] - min;
                }
                else if (max < view.max[axis])
                {
                    offset[axis] = view.max[axis] - max;
                }
            }
            return offset;
        }
    }
}
