// Stand-in for the Unity engine UI (UnityEngine.EventSystems.BaseEventData, PointerEventData): plain event data.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual void Reset()
        {
            m_Used = false;
        }

        public virtual void Use()
        {
            m_Used = true;
        }

        public virtual bool used
        {
            get { return m_Used; }
        }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem eventSystem_;

        public BaseEventData(EventSystem eventSystem)
        {
            eventSystem_ = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return eventSystem_ == null ? null : eventSystem_.currentSelectedGameObject; }
            set
            {
                if (eventSystem_ != null)
                {
                    eventSystem_.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    /// <summary>
    /// One pointer (a finger or the mouse). The same object is kept for a pointer from press to
    /// release, and its position follows the pointer.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }

        public GameObject lastPress { get; private set; }

        public GameObject rawPointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public bool eligibleForClick { get; set; }

        /// <summary>Touches use the finger id (0 for the first finger); the mouse uses -1, -2, -3.</summary>
        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public float clickTime { get; set; }

        public int clickCount { get; set; }

        public Vector2 scrollDelta { get; set; }

        public bool useDragThreshold { get; set; }

        public bool dragging { get; set; }

        public InputButton button { get; set; }

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0f;
        }

        public bool IsScrolling()
        {
            return scrollDelta.sqrMagnitude > 0f;
        }

        GameObject pointerPress_;

        /// <summary>The object that received the press; setting it remembers the previous one as lastPress.</summary>
        public GameObject pointerPress
        {
            get { return pointerPress_; }
            set
            {
                if (ReferenceEquals(pointerPress_, value))
                {
                    return;
                }
                lastPress = pointerPress_;
                pointerPress_ = value;
            }
        }
    }
}
