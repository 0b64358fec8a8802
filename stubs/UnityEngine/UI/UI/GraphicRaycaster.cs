// Stand-in for the Unity engine UI (UnityEngine.UI.GraphicRaycaster): the canvas's raycaster; plain, casts no rays.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Raycaster of a canvas. Touches in the stand-in go to named objects (EventSystem.TouchDown), so no
    /// rays are cast.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster()
        {
        }
    }
}
