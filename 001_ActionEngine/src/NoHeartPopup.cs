/*
 * Popup shown when the player is out of hearts, offering a jewel purchase of one heart or a
 * rewarded video. Either path grants the heart, flies a heart icon from the pressed button, then
 * dismisses the popup. Heart bar updates are switched off for that span and switched back on in
 * Finally. While fully open, the popup also listens for a premium upgrade and closes itself when
 * one happens.
 */
using UnityEngine;

public sealed class NoHeartPopup : Popup<NoHeartPopup, NoHeartPopupProp>
{
    [SerializeField] EvledorButton refillBtn;
    [SerializeField] EvledorButton watchAdBtn;
    [SerializeField] Sprite heartIcon;
    
    // For premium promotion
    [SerializeField] PremiumPanel premiumPanel;

    GamePurchaseManager gamePurchaseManager_;
    PlayerRewardVideoService rewardVideoService_;
    PremiumChecker premiumChecker_;

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "jewel_bar_without_buy", "heart_bar_without_buy" };
    }
    
    protected override void OnAwake()
    {
        gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();
        rewardVideoService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerRewardVideoService>();
        premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
        
        refillBtn.SetClickHandler(OnRefillClick);
        watchAdBtn.SetClickHandler(OnWatchAdClick);
    }

    protected override void OnOpen()
    {
        // For promotion.
        premiumPanel.Hide();
    }
    
    protected override void OnOpenComplete()
    {
        // The handler is subscribed here and removed in OnDismiss, so it only exists between open
        // completion and dismissal.
        premiumChecker_.OnPremiumUpgraded += PremiumChecker_OnPremiumUpgraded;
        
        // For premium promotion
        premiumPanel.ShowIfAble();
    }

    protected override void OnDismiss()
    {
        premiumChecker_.OnPremiumUpgraded -= PremiumChecker_OnPremiumUpgraded;
    }

    void PremiumChecker_OnPremiumUpgraded()
    {
        Dismiss();
    }

    void OnRefillClick()
    {
        HeartBarController.instance.DisableUpdate();
        // Buys the heart_1 product with no confirmation step. A failed purchase skips the flight,
        // still re-enables the heart bar, and is passed to HandleErrorMessages.
        gamePurchaseManager_.ExecutePurchaseWithoutAsk("heart_1")
            .Then(_ => PlayFlyingHeartAndDismiss(refillBtn.gameObject))
            .Finally(() => HeartBarController.instance.EnableUpdate())
            .HandleErrorMessages()
            .Run();
    }
    
    void OnWatchAdClick()
    {
        RewardVideoHelper.OpenRewardVideo("no_heart", x =>
        {
            // After the video, a two-second delay with a spinner runs before the heart is granted
            // and the flight starts.
            UnityPromise.Promise.Sequence(
                UnityPromise.Promise.Delay(2f, true).WithSpinner(), 
                UnityPromise.Promise.Action(() =>
                {
                    HeartBarController.instance.DisableUpdate();
                    rewardVideoService_.GetHeart();
                }),
                PlayFlyingHeartAndDismiss(watchAdBtn.gameObject))
                .Finally(() =>
                {
                    HeartBarController.instance.EnableUpdate();
                })
                .Run();
        });
    }

    UnityPromise.Promise<object> PlayFlyingHeartAndDismiss(GameObject srcObj)
    {
        return TopCanvas.instance.PlayFlyingHeart(srcObj)
            .Then(() => Dismiss(false));
    }
}
