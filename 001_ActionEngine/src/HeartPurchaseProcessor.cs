/*
 * Handles the "heart" purchase id: the check refuses when the heart service says hearts cannot be
 * refilled, and the purchase adds purchaseValue hearts. OnInitialize must run first, since both
 * methods use the service it resolves.
 */
using Backpack;
using UnityPromise;

public sealed class HeartPurchaseProcessor : PurchaseProcessorBase
{
    private PlayerHeartService heartService_;

    protected override void OnInitialize()
    {
        heartService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerHeartService>();
    }

    public override bool IsProcessable(string purchaseId) => purchaseId == "heart";

    public override void ThrowExceptionIfUnavailable(string purchaseId, int purchaseValue)
    {
        if (!heartService_.IsHeartRefillable())
        {
            throw StateOperationException.Create(51);
        }
    }

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            heartService_.IncreaseHeart(purchaseValue);
            // resultCount echoes the requested amount, not the new heart total.
            return UnifiedPurchaseResult.Make(purchaseId, purchaseValue);
        });
    }
}
