/*
 * Handles the "heart_refill" purchase id by refilling hearts through the heart service resolved in
 * OnInitialize, which must therefore run first.
 */
using Backpack;
using UnityPromise;

public sealed class HeartRefillPurchaseProcessor : PurchaseProcessorBase
{
    private PlayerHeartService heartService_;

    protected override void OnInitialize()
    {
        heartService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerHeartService>();
    }

    public override bool IsProcessable(string purchaseId) => purchaseId == "heart_refill";

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            heartService_.RefillHearts();
            // Only the id is reported; resultCount stays at Make's default of 0 and purchaseValue
            // is not used.
            return UnifiedPurchaseResult.Make(purchaseId);
        });
    }
}
