/*
 * Decides when to promote the premium upgrade and shows the purchase popup. The promotion is due
 * once a non-premium player has watched at least the configured number of full-screen ads, and
 * opening it resets that ad count first. A successful purchase shows a message, then either
 * reloads the world map scene or dismisses the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PremiumUpgradePopupHelper
{
    public static bool ShouldOpenPremiumUpgrade()
    {
        var premiumChecker = Backpack.Locator.Resolve<PremiumChecker>();
        if (premiumChecker.IsPremiumVersion)
        {
            return false;
        }

        var adManager = Backpack.Locator.Resolve<FullScreenAdManager>();
        var playRuleProvider = Backpack.Locator.Resolve<DataManager>().GetProvider<PlayRuleDataProvider>();
        // Example: with a threshold of 5, a view count of 4 returns false and a count of 5 returns
        // true.
        if (adManager.GetViewCount() < playRuleProvider.PlayRule.ad_count_for_premium_upgrade_promotion)
        {
            return false;
        }

        return true;
    }
    
    public static IEnumerator Open()
    {
        var adManager = Backpack.Locator.Resolve<FullScreenAdManager>();
        // The reset happens before the popup opens, so the next promotion waits for another full
        // threshold of ad views.
        adManager.ResetViewCount();
        
        yield return Popup<PremiumUpgradePopup, DefaultPopupProp>.Create().OpenAndWait();
    }
}

public sealed class PremiumUpgradePopup : Popup<PremiumUpgradePopup, DefaultPopupProp>
{
    [SerializeField] EvledorButton buyButton;
    IapPurchaseManager iapPurchaseManager_;

    protected override void OnAwake()
    {
        iapPurchaseManager_ = Backpack.Locator.Resolve<IapPurchaseManager>();
        
        buyButton.SetClickHandler(OnBuyClick);
    }

    void OnBuyClick()
    {
        iapPurchaseManager_.ExecutePurchase("premium_upgrade")
            .Then(() =>
            {
                UIHelper.OpenPositiveMessage("shop_popup.purchased_premium_msg", () =>
                {
                    // 只有在WordMapScene上打開時，才會有發送此Scene的意圖。
                    if (SceneManager.GetActiveScene().name == "WorldMapScene")
                    {
                        SceneLoader.Load("WorldMapScene");
                    }
                    else
                    {
                        Dismiss();
                    }
                });
            })
            .WithSpinner()
            .HandleErrorMessages()
            .Run();
    }
}
