// Stand-in for the Unity engine UI (UnityEngine.EventSystems.BaseRaycaster): the raycaster's ordering property; plain, casts no rays.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Raycasters order the hits of several canvases or cameras. Touches in the stand-in go to a named
    /// object, so nothing casts rays; the priority stays for the classes that override it.
    /// </summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        public virtual int renderOrderPriority
        {
            get { return int.MinValue; }
        }
    }
}
