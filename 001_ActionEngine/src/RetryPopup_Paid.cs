/*
 * Retry popup with a restart-from-checkpoint button and a restart-from-beginning button, each
 * calling the matching callback from its prop.
 */
using UnityEngine;

public class RetryPopupProp_Paid : PopupProp<RetryPopupProp_Paid>
{
    public System.Action OnCheckpoint 
    { 
        get; 
        private set;
    }

    public System.Action OnBeginning 
    { 
        get; 
        private set; 
    }

    /// <summary>
    /// Leaving OnCheckpoint unset makes the checkpoint button non-interactable when the popup
    /// opens.
    /// </summary>
    public RetryPopupProp_Paid SetOnCheckpoint(System.Action onCheckpoint)
    {
        this.OnCheckpoint = onCheckpoint;
        return this;
    }

    public RetryPopupProp_Paid SetOnBeginning(System.Action onBeginning)
    {
        this.OnBeginning = onBeginning;
        return this;
    }
}

public class RetryPopup_Paid : Popup<RetryPopup_Paid, RetryPopupProp_Paid>
{
    [SerializeField] EvledorButton checkpointButton;
    [SerializeField] EvledorButton beginningButton;

    protected override void OnAwake()
    {
        checkpointButton.SetClickHandler(OnCheckpointClick);
        beginningButton.SetClickHandler(OnBeginningClick);
    }

    protected override void OnOpen()
    {
        checkpointButton.SetInteractable(Prop.OnCheckpoint != null);
    }

    /// <summary>
    /// Neither click handler calls Dismiss. Each one only invokes the prop's callback, and an unset
    /// callback makes the click do nothing.
    /// </summary>
    void OnCheckpointClick()
    {
        Prop.OnCheckpoint?.Invoke();
    }

    void OnBeginningClick()
    {
        Prop.OnBeginning?.Invoke();
    }
}
