using UnityEngine;

/// <summary>
/// Busy indicator popup. It can't be closed by the back key; Spinner.Open shows one in the overlay
/// system for as long as the returned instance is not dismissed.
/// </summary>
public sealed class Spinner : Popup<Spinner, DefaultPopupProp>
{
    [SerializeField]
    private SpinnerAction spinnerAction;

    /// <summary>
    /// The spinner appears only after delay unscaled seconds, so short work shows none; dismissing
    /// the instance before that keeps it from appearing. Disposing the instance dismisses it.
    /// </summary>
    public static SpinnerInstance Open(float delay)
    {
        var instance = new SpinnerInstance();

        if (delay <= 0.0f)
        {
            instance.Show();
        }
        else
        {
            PopupSystems.Overlay.StartCoroutine(instance.ShowAfter(delay));
        }

        return instance;
    }

    public override bool IsDismissable()
    {
        return false;
    }

    public override bool IsSupportBarGroup()
    {
        return false;
    }

    protected override void OnOpen()
    {
        spinnerAction.Show();
    }

    protected override void OnDismiss()
    {
        spinnerAction.Hide(null);
    }
}
