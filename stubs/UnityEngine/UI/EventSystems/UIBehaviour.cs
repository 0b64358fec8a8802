// Stand-in for the Unity engine UI (UnityEngine.EventSystems.UIBehaviour): base of the UI components; plain, no rendering.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The player loop calls OnEnable and OnDisable as for any script;
    /// OnRectTransformDimensionsChange is sent by RectTransform when the object's rect changes size.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>True while the component is enabled and its object is active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        /// <summary>True once the component has been destroyed (Unity's == null).</summary>
        public bool IsDestroyed()
        {
            return this == null;
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        internal void SendRectTransformDimensionsChange()
        {
            OnRectTransformDimensionsChange();
        }
    }
}
