/*
 * Non-dismissable welcome-back popup that offers Facebook or guest login. Callers set the two
 * callbacks through the prop's chained setters. Each button dismisses the popup first and then
 * invokes its callback if one was set. The buttons are wired in OnAwake after the base popup's own
 * OnAwake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackPopupProp : PopupProp<WelcomeBackPopupProp>
{
    public System.Action OnFacebookClick { get; private set; }
    public System.Action OnGuestClick { get; private set; }

    public WelcomeBackPopupProp SetOnFacebookClick(System.Action onFacebookClick)
    {
        this.OnFacebookClick = onFacebookClick;
        // Returning this lets setters chain, for example SetOnFacebookClick(a).SetOnGuestClick(b).
        return this;
    }

    public WelcomeBackPopupProp SetOnGuestClick(System.Action onGuestClick)
    {
        this.OnGuestClick = onGuestClick;
        return this;
    }
}

public class WelcomeBackPopup : Popup<WelcomeBackPopup, WelcomeBackPopupProp> 
{
    [SerializeField] private EvledorButton facebookLoginButton = null;
    [SerializeField] private EvledorButton guestLoginButton = null;

    public override bool IsDismissable()
    {
        return false;
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        this.facebookLoginButton.SetClickHandler(this.OnFacebookLoginClick);
        this.guestLoginButton.SetClickHandler(this.OnGuestLoginClick);
    }

    private void OnFacebookLoginClick()
    {
        this.Dismiss(false);

        // If no callback was set, it is skipped, but the popup still closes.
        if (this.Prop.OnFacebookClick != null)
        {
            this.Prop.OnFacebookClick();
        }
    }

    private void OnGuestLoginClick()
    {
        this.Dismiss(false);

        if (this.Prop.OnGuestClick != null)
        {
            this.Prop.OnGuestClick();
        }
    }
}
