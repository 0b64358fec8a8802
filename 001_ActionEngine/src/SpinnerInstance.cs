using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One request for the spinner, returned by Spinner.Open.
/// </summary>
public sealed class SpinnerInstance : IDisposable
{
    private DefaultPopupProp prop_;
    private bool dismissed_;

    internal void Show()
    {
        if (dismissed_ || prop_ != null)
        {
            return;
        }

        prop_ = Spinner.Create(PopupSystems.Overlay).Open();
    }

    internal IEnumerator ShowAfter(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        Show();
    }

    /// <summary>
    /// Hides this spinner, or keeps it from appearing; later calls do nothing.
    /// </summary>
    public void Dismiss()
    {
        if (dismissed_)
        {
            return;
        }

        dismissed_ = true;
        if (prop_ != null)
        {
            prop_.Dismiss();
        }
    }

    void IDisposable.Dispose()
    {
        Dismiss();
    }
}
