// Stand-in for the Unity engine UI (UnityEngine.EventSystems.BaseRaycaster): the raycaster's ordering properties; plain, casts no rays.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Raycasters order the hits of several canvases or cameras. Touches in the stand-in go to a named
    /// object, so nothing casts rays; the priorities stay for the classes that override them.
    /// </summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority
        {
            get { return int.MinValue; }
        }

        public virtual int renderOrderPriority
        {
            get { return int.MinValue; }
        }
    }
}
