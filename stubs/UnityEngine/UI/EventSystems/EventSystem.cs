// Stand-in for the Unity engine UI (UnityEngine.EventSystems.EventSystem): selection, plus the host's touch entry (see EventSystem.Touch.cs).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The scene's event system. It keeps the selected object; touches come from the host through the
    /// static TouchDown/TouchMove/TouchUp/Click/Drag/Scroll methods, since there is no screen to raycast.
    /// </summary>
    public partial class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems_ = new List<EventSystem>();

        [SerializeField]
        int m_DragThreshold = 10;

        GameObject currentSelected_;
        bool selecting_;

        protected EventSystem()
        {
        }

        public static EventSystem current { get; set; }

        /// <summary>Distance in pixels a pointer moves from the press point before a drag begins.</summary>
        public int pixelDragThreshold
        {
            get { return m_DragThreshold; }
            set { m_DragThreshold = value; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return currentSelected_; }
        }

        public bool alreadySelecting
        {
            get { return selecting_; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting_)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            selecting_ = true;
            currentSelected_ = selected;
            selecting_ = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems_.Add(this);
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            systems_.Remove(this);
            if (current == this)
            {
                current = systems_.Count > 0 ? systems_[0] : null;
            }
            base.OnDisable();
        }
    }
}
