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
        public BaseEventData(EventSystem eventSystem)
        {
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
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            pressPosition = Vector2.zero;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerDrag { get; set; }

        public bool eligibleForClick { get; set; }

        /// <summary>Touches use the finger id (0 for the first finger); the mouse uses -1, -2, -3.</summary>
        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public int clickCount { get; set; }

        public Vector2 scrollDelta { get; set; }

        public bool useDragThreshold { get; set; }

        public bool dragging { get; set; }

        public InputButton button { get; set; }

        /// <summary>The object that received the press.</summary>
        public GameObject pointerPress { get; set; }
    }
}
