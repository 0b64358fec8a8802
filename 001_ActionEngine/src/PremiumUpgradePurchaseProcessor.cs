/*
 * Handles "premium_upgrade": the check refuses once the flag service says premium was bought, and
 * the purchase sets that flag and enables premium through PremiumChecker.
 */
using Backpack;
using UnityPromise;

public sealed class PremiumUpgradePurchaseProcessor : PurchaseProcessorBase
{
    private PlayerFlagService flagService_;

    protected override void OnInitialize()
    {
        flagService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerFlagService>();
    }

    public override bool IsProcessable(string purchaseId) => purchaseId == "premium_upgrade";

    public override void ThrowExceptionIfUnavailable(string purchaseId, int purchaseValue)
    {
        if (flagService_.BoughtPremium)
        {
            throw StateOperationException.Create(203);
        }
    }

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            var premiumChecker = Locator.Resolve<PremiumChecker>();
            // Setting BoughtPremium here makes every later availability check for this id throw.
            flagService_.BoughtPremium = true;
            premiumChecker.EnablePremium();
            return UnifiedPurchaseResult.Make(purchaseId);
        });
    }
}
