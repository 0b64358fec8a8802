/*
 * Handles "instant_action" with no state change: it resolves at once with a result echoing the id
 * and purchaseValue, and needs no initialization.
 */
using UnityPromise;

public sealed class InstantActionPurchaseProcessor : PurchaseProcessorBase
{
    public override bool IsProcessable(string purchaseId) => purchaseId == "instant_action";

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Resolve(UnifiedPurchaseResult.Make(purchaseId, purchaseValue));
    }
}
