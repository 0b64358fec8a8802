/*
 * Shows one numbered hidden-level button in one of four looks. Each state has its own child object
 * and text, and SetState keeps exactly one object active. Clicks are forwarded through OnClick,
 * but the button is only interactable in OPEN and COMPLETE.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class HiddenLevelButton : MonoBehaviour
{
    public enum State
    {
        INACTIVE,
        CLOSED,
        OPEN,
        COMPLETE,
    }

    [SerializeField] private EvledorButton button;

    [SerializeField, Header("Texts")] private Text inactiveText;
    [SerializeField] private Text closedText;
    [SerializeField] private Text openText;
    [SerializeField] private Text completeText;

    [SerializeField, Header("Objects")] private GameObject inactiveObj;
    [SerializeField] private GameObject closedObj;
    [SerializeField] private GameObject openObj;
    [SerializeField] private GameObject completeObj;

    /// <summary>
    /// Raised on every click that reaches the button. Nothing happens if there are no subscribers.
    /// </summary>
    public event Action OnClick;

    private void Awake()
    {
        button.SetClickHandler(OnButtonClick);
    }

    private void OnButtonClick()
    {
        OnClick?.Invoke();
    }

    public void SetText(string text)
    {
        // The same text goes to all four state texts, so changing state later keeps the label.
        inactiveText.text = text;
        closedText.text = text;
        openText.text = text;
        completeText.text = text;
    }

    public void SetState(State state)
    {
        inactiveObj.SetActive(state == State.INACTIVE);
        closedObj.SetActive(state == State.CLOSED);
        openObj.SetActive(state == State.OPEN);
        completeObj.SetActive(state == State.COMPLETE);

        // INACTIVE and CLOSED disable the button, OPEN and COMPLETE enable it. The second argument
        // is false in both cases.
        if (state == State.INACTIVE || state == State.CLOSED)
        {
            button.SetInteractable(false, false);
        }
        else
        {
            button.SetInteractable(true, false);
        }
    }
}
