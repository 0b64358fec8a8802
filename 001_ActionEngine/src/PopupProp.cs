using System;
using System.Collections;
using UnityPromise;

/// <summary>
/// Settings of one popup opening, made by Popup.Create. Setters of derived props return the prop
/// itself, so a popup is set up and opened in one chain.
/// </summary>
public abstract class PopupProp<T> where T : PopupProp<T>
{
    private PopupSystem system_;
    private Func<PopupSystem, T, Action, PopupBase> open_;
    private Action onDismiss_;
    private Action onDismissedInternal_;
    private bool isOpen_;

    /// <summary>
    /// Derived props that show a title declare their own.
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// The popup view that shows this prop; null until Open.
    /// </summary>
    public PopupBase Popup { get; private set; }

    /// <summary>
    /// True once the popup opened with this prop has been dismissed.
    /// </summary>
    public bool Dismissed { get; private set; }


    internal void Bind(PopupSystem system, Func<PopupSystem, T, Action, PopupBase> open)
    {
        system_ = system;
        open_ = open;
    }

    /// <summary>
    /// Runs after the popup's own OnDismiss, once per opening. A later call replaces the handler.
    /// </summary>
    public T SetOnDismiss(Action onDismiss)
    {
        onDismiss_ = onDismiss;
        return (T)this;
    }

    /// <summary>
    /// Opens the popup in the system given to Create, or PopupSystem.Default. A prop that is
    /// already open stays as it is.
    /// </summary>
    public T Open()
    {
        if (isOpen_)
        {
            return (T)this;
        }

        var system = system_ != null ? system_ : PopupSystem.Default;
        isOpen_ = true;
        Dismissed = false;
        Popup = open_(system, (T)this, OnPopupDismissed);
        return (T)this;
    }

    /// <summary>
    /// Opens at once and returns a coroutine that ends when the popup is dismissed.
    /// </summary>
    public IEnumerator OpenAndWait()
    {
        Open();
        return WaitForDismiss();
    }

    /// <summary>
    /// A promise that opens the popup when it runs and resolves with null when the popup is
    /// dismissed.
    /// </summary>
    public Promise<object> OpenAsPromise()
    {
        return new Promise<object>((resolve, reject) =>
        {
            onDismissedInternal_ += () => resolve(null);
            Open();
        });
    }

    /// <summary>
    /// Dismisses the popup opened with this prop; does nothing when it is not open.
    /// </summary>
    public void Dismiss()
    {
        if (isOpen_ && Popup != null)
        {
            Popup.Dismiss();
        }
    }

    private IEnumerator WaitForDismiss()
    {
        while (!Dismissed)
        {
            yield return null;
        }
    }

    private void OnPopupDismissed()
    {
        isOpen_ = false;
        Dismissed = true;

        if (onDismiss_ != null)
        {
            onDismiss_();
        }

        var internalHandlers = onDismissedInternal_;
        onDismissedInternal_ = null;
        if (internalHandlers != null)
        {
            internalHandlers();
        }
    }
}
