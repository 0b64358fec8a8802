/*
 * Handles "mascot_spin" by asking the inventory service for a random mascot and reporting which
 * item was given and its count; purchaseValue is not used, and OnInitialize must run first to
 * resolve the service.
 */
using Backpack;
using UnityPromise;

public sealed class MascotSpinPurchaseProcessor : PurchaseProcessorBase
{
    private PlayerInventoryService inventoryService_;

    protected override void OnInitialize()
    {
        inventoryService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerInventoryService>();
    }

    public override bool IsProcessable(string purchaseId) => purchaseId == "mascot_spin";

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            PlayerInventoryMascotResult result = inventoryService_.GiveRandomMascot();
            return UnifiedPurchaseResult.Make(purchaseId, result.count, result.itemId);
        });
    }
}
