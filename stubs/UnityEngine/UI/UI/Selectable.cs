// Stand-in for the Unity engine UI (UnityEngine.UI.Selectable): interactable state and selection on press; plain, no transitions drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the controls a finger can use. It is interactable when no CanvasGroup above it turns
    /// interaction off.
    /// </summary>
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    [SelectionBase]
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        protected Selectable()
        {
        }

        public virtual bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>Makes this the event system's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting)
            {
                return;
            }
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable())
            {
                Select();
            }
        }
    }
}
