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
        protected Text m_TextComponent;

        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        int m_CharacterLimit;

        [SerializeField]
        SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        bool focused_;

        protected InputField()
        {
        }

        /// <summary>The text; setting it (cut to characterLimit) raises onValueChanged when it changes.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? string.Empty;
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
                {
                    v = v.Substring(0, m_CharacterLimit);
                }
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = v;
                }
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>The Text that shows the field's text.</summary>
        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        /// <summary>Most characters the field takes; 0 for no limit.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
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

        /// <summary>True while the field takes typing.</summary>
        public bool isFocused
        {
            get { return focused_; }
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
