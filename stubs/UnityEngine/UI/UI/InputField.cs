// Stand-in for the Unity engine UI (UnityEngine.UI.InputField): text, focus and its events; plain, typed into by the host.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// An editable text field. Setting text (or typing) raises onValueChanged; ending the edit
    /// (DeactivateInputField, or Enter) raises onEndEdit with the text. With no keyboard, the host
    /// types with TypeText and ends the edit with PressEnter while the field has focus.
    /// </summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        bool focused_;

        protected InputField()
        {
        }

        /// <summary>The text; setting it raises onValueChanged when it changes.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? string.Empty;
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit ?? (m_OnEndEdit = new SubmitEvent()); }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The Unity 5.0 name of onValueChanged.</summary>
        [Obsolete("onValueChange has been renamed to onValueChanged")]
        public OnChangeEvent onValueChange
        {
            get { return onValueChanged; }
            set { onValueChanged = value; }
        }

        /// <summary>Gives the field focus (an active, interactable field only).</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            focused_ = true;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        /// <summary>Ends the edit: the field loses focus and onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused_)
            {
                return;
            }
            focused_ = false;
            onEndEdit.Invoke(m_Text);
        }

        /// <summary>A tap on the field focuses it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            ActivateInputField();
        }

        /// <summary>Host entry: types characters at the end of the text, as a keyboard would; false when the field has no focus.</summary>
        public bool TypeText(string characters)
        {
            if (!focused_ || string.IsNullOrEmpty(characters))
            {
                return focused_;
            }
            text = m_Text + characters;
            return true;
        }

        /// <summary>Host entry: the Enter key, which ends the edit (onEndEdit); false when the field has no focus.</summary>
        public bool PressEnter()
        {
            if (!focused_)
            {
                return false;
            }
            DeactivateInputField();
            return true;
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
