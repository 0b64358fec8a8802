using System;
using UnityEngine;

/// <summary>
/// The part of every popup that does not depend on its prop type, so that a PopupSystem can stack
/// popups of different kinds and the callers can hold any of them.
/// </summary>
public abstract class PopupBase : MonoBehaviour
{
    /// <summary>
    /// Unscaled seconds of the opening transition; OnOpenComplete runs when it ends.
    /// </summary>
    internal const float OpenDuration = 0.25f;

    /// <summary>
    /// Unscaled seconds a popup dismissed with animation stays visible before its view is hidden.
    /// </summary>
    internal const float CloseDuration = 0.2f;

    private bool awaken_;
    private bool dismissable_ = true;
    private bool opening_;
    private bool closing_;
    private float transitionTime_;
    private Action notifyDismissed_;

    /// <summary>
    /// The system whose stack holds this popup while it is open.
    /// </summary>
    internal PopupSystem OwnerSystem { get; private set; }

    internal bool IsOpen { get; private set; }

    private void Awake()
    {
        EnsureAwake();
    }

    /// <summary>
    /// OnAwake runs once, before the first OnOpen, whether or not the engine has sent Awake yet.
    /// </summary>
    internal void EnsureAwake()
    {
        if (awaken_)
        {
            return;
        }

        awaken_ = true;
        OnAwake();
    }

    /// <summary>
    /// The generic dismiss path (the back key through PopupSystem.PopPopup) closes only a popup
    /// that returns true here. Dismiss, DismissAll and the popup's own buttons close it anyway.
    /// </summary>
    public virtual bool IsDismissable()
    {
        return dismissable_;
    }

    /// <summary>
    /// Makes IsDismissable false until the popup is opened again.
    /// </summary>
    public void PreventDismissable()
    {
        dismissable_ = false;
    }

    /// <summary>
    /// False hides the whole bar group while this popup is on top.
    /// </summary>
    public virtual bool IsSupportBarGroup()
    {
        return true;
    }

    /// <summary>
    /// The bar options shown while this popup is on top; null keeps the bars of what lies below.
    /// </summary>
    public virtual string[] GetActiveBarOptions()
    {
        return null;
    }

    /// <summary>
    /// Closes the popup: it leaves its system's stack at once, then OnDismiss, the prop's dismiss
    /// handlers and PopupSystem.OnAnyPopupDismiss run in that order. With animated the view stays
    /// shown for CloseDuration; without it the view is hidden right after OnDismiss. A popup that
    /// is not open ignores it.
    /// </summary>
    public void Dismiss(bool animated = true)
    {
        if (!IsOpen)
        {
            return;
        }

        IsOpen = false;
        opening_ = false;
        var system = OwnerSystem;
        if (system != null)
        {
            system.Remove(this);
        }

        OnDismiss();

        if (animated && gameObject.activeInHierarchy)
        {
            closing_ = true;
            transitionTime_ = 0.0f;
        }
        else
        {
            closing_ = false;
            gameObject.SetActive(false);
        }

        BarGroup.PopActiveBarsOf(this);

        // Taken before the call, because a handler may open this same view again for a new prop.
        var notify = notifyDismissed_;
        notifyDismissed_ = null;
        if (notify != null)
        {
            notify();
        }

        PopupSystem.RaiseAnyPopupDismiss();
    }

    /// <summary>
    /// Shows the view on top of the system and runs OnOpen; notifyDismissed runs once when it
    /// closes.
    /// </summary>
    internal void OpenInSystem(PopupSystem system, Action notifyDismissed)
    {
        EnsureAwake();

        OwnerSystem = system;
        IsOpen = true;
        dismissable_ = true;
        closing_ = false;
        opening_ = true;
        transitionTime_ = 0.0f;
        notifyDismissed_ = notifyDismissed;

        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        system.Push(this);

        OnOpen();

        // OnOpen may already have closed the popup.
        if (!IsOpen)
        {
            return;
        }

        if (IsSupportBarGroup())
        {
            var options = GetActiveBarOptions();
            if (options != null)
            {
                BarGroup.Instance.PushActiveBars(this, options, true);
            }
        }
        else
        {
            BarGroup.Instance.PushActiveBars(this, new string[0], true);
        }

        PopupSystem.RaiseAnyPopupOpen();
    }

    /// <summary>
    /// Advanced by the owning PopupSystem each frame with unscaled time, so transitions go on
    /// while the game is paused and whatever Update the popup class itself defines.
    /// </summary>
    internal void Tick(float unscaledDeltaTime)
    {
        if (opening_)
        {
            transitionTime_ += unscaledDeltaTime;
            if (transitionTime_ >= OpenDuration)
            {
                opening_ = false;
                OnOpenComplete();
            }
        }
        else if (closing_)
        {
            transitionTime_ += unscaledDeltaTime;
            if (transitionTime_ >= CloseDuration)
            {
                closing_ = false;
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True while the view is neither open nor still playing its closing transition, so it can
    /// show another prop.
    /// </summary>
    internal bool IsReusable
    {
        get { return !IsOpen && !closing_; }
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void OnOpenComplete()
    {
    }

    protected virtual void OnDismiss()
    {
    }

    /// <summary>
    /// A popup destroyed while open (for example with its scene) counts as dismissed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Dismiss(false);
    }
}

/// <summary>
/// Base of a popup view T driven by its prop TProp. Create makes the prop; the prop's Open shows a
/// T in a PopupSystem and gives the prop to it.
/// </summary>
public abstract class Popup<T, TProp> : PopupBase
    where T : Popup<T, TProp>
    where TProp : PopupProp<TProp>, new()
{
    /// <summary>
    /// The prop of the current (or last) opening; null before the first one.
    /// </summary>
    public TProp Prop { get; private set; }

    /// <summary>
    /// Makes an unopened prop for this popup. A null system means PopupSystem.Default, taken when
    /// the prop is opened.
    /// </summary>
    public static TProp Create(PopupSystem system = null)
    {
        var prop = new TProp();
        prop.Bind(system, OpenWith);
        return prop;
    }

    private static PopupBase OpenWith(PopupSystem system, TProp prop, Action notifyDismissed)
    {
        var popup = system.AcquireView<T>();
        popup.Prop = prop;
        popup.OpenInSystem(system, notifyDismissed);
        return popup;
    }
}
