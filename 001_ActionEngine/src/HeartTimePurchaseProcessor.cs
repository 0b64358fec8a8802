/*
 * Handles the "heart_time" purchase id by adding purchaseValue hours of free hearts through the
 * heart service resolved in OnInitialize.
 */
using Backpack;
using UnityPromise;

public sealed class HeartTimePurchaseProcessor : PurchaseProcessorBase
{
    private PlayerHeartService heartService_;

    protected override void OnInitialize()
    {
        heartService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerHeartService>();
    }

    public override bool IsProcessable(string purchaseId) => purchaseId == "heart_time";

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            heartService_.IncreaseFreeHeartHours(purchaseValue);
            // resultCount carries the hours just added, not a running total.
            return UnifiedPurchaseResult.Make(purchaseId, purchaseValue);
        });
    }
}
