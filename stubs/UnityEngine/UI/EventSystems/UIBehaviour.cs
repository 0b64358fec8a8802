// Stand-in for the Unity engine UI (UnityEngine.EventSystems.UIBehaviour): base of the UI components; plain, no rendering.
namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The player loop calls Awake, OnEnable, Start, OnDisable and OnDestroy as for any script;
    /// OnRectTransformDimensionsChange is sent by RectTransform when the object's rect changes size.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected UIBehaviour()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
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

        protected virtual void OnTransformParentChanged()
        {
        }

        protected virtual void OnCanvasGroupChanged()
        {
        }

        internal void SendRectTransformDimensionsChange()
        {
            OnRectTransformDimensionsChange();
        }

        internal void SendCanvasGroupChanged()
        {
            OnCanvasGroupChanged();
        }
    }
}
