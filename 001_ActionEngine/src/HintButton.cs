/*
 * Opens a confirm popup before playing a hint. On OK, premium players load the hint scene at once,
 * while others watch a reward video first. For non-premium players the popup shows an ad icon and
 * a premium panel. If the premium upgrade event fires while the popup is still open, both are
 * removed. openedPopup_ tracks that popup until it is dismissed.
 */
using UnityEngine;
using Backpack;

public sealed class HintButton : MonoBehaviour
{
    [SerializeField]
    EvledorButton button;

    [SerializeField]
    Sprite adIcon;

    GameScene gameContext_;
    PremiumChecker premiumChecker_;
    MessagePopup openedPopup_;

    void Awake()
    {
        gameContext_ = Locator.Resolve<GameScene>();
        premiumChecker_ = Locator.Resolve<PremiumChecker>();
        button.SetClickHandler(OnButtonClick);
        // Subscribed here and removed in OnDestroy, so a destroyed button gets no upgrade events.
        premiumChecker_.OnPremiumUpgraded += PremiumChecker_OnPremiumUpgraded;
    }

    void OnDestroy()
    {
        premiumChecker_.OnPremiumUpgraded -= PremiumChecker_OnPremiumUpgraded;
    }

    void OnButtonClick()
    {
        var prop = Popup<MessagePopup, MessagePopupProp>.Create()
            .SetMessage(Locale.Text("game.ask_hint_msg"))
            .WithCancelButton()
            .SetOk(Locale.Text("game.ask_hint_yes_btn"))
            .SetCancel(Locale.Text("game.ask_hint_no_btn"))
            .SetOnOk(() =>
            {
                PlayHint();
                return false;
            })
            .SetOnDismiss(() => openedPopup_ = null);
        if (!premiumChecker_.IsPremiumVersion)
            prop.SetOkIcon(adIcon).SetPanel(MessagePopupPanel.PREMIUM_PANEL);
        prop.Open();
        // The dismiss handler clears this reference, so an upgrade after closing touches no popup.
        openedPopup_ = prop.Popup as MessagePopup;
    }

    void PremiumChecker_OnPremiumUpgraded()
    {
        if (openedPopup_ == null)
            return;
        openedPopup_.SetOkButtonIcon(null);
        openedPopup_.HidePremiumPanel();
    }

    void PlayHint()
    {
        if (premiumChecker_.IsPremiumVersion)
            gameContext_.LoadHintScene();
        else
        {
            // The video callback ignores its argument and loads the hint scene whenever it is
            // invoked.
            RewardVideoHelper.OpenRewardVideo("hint", (x) =>
            {
                gameContext_.LoadHintScene();
            });
        }
    }
}
