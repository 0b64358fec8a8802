// Stand-in for the Unity engine UI (UnityEngine.UI.GraphicRaycaster): the canvas's raycaster and its ordering; plain, casts no rays.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Raycaster of a canvas. Touches in the stand-in go to named objects (EventSystem.TouchDown), so no
    /// rays are cast; the priorities that order canvases are kept for the classes that override them.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster()
        {
        }

        Canvas canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        /// <summary>A screen-space-overlay canvas sorts by its sorting order; other canvases by their camera.</summary>
        public override int sortOrderPriority
        {
            get
            {
                var c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        public override int renderOrderPriority
        {
            get
            {
                var c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.sortingOrder : base.renderOrderPriority;
            }
        }

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    return null;
                }
                return c.worldCamera;
            }
        }
    }
}
