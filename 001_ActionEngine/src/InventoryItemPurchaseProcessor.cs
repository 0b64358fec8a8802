/*
 * Fall-back processor that treats any purchase id as an inventory item: the check compares the
 * held count plus the purchase amount with the item's configured maximum, and the purchase adds
 * the amount and reports the new total. OnInitialize must run first to resolve both services.
 */
using System;
using Backpack;
using UnityPromise;

public sealed class InventoryItemPurchaseProcessor : PurchaseProcessorBase
{
    private DataManager dataManager_;
    private PlayerInventoryService inventoryService_;

    protected override void OnInitialize()
    {
        dataManager_ = Locator.Resolve<DataManager>();
        inventoryService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerInventoryService>();
    }

    public override bool IsProcessable(string purchaseId) => true;

    public override void ThrowExceptionIfUnavailable(string purchaseId, int purchaseValue)
    {
        var itemDataProvider = dataManager_.GetProvider<ItemDataProvider>();
        var itemMaxCount = itemDataProvider.GetItemMaxCount(purchaseId);
        var itemState = inventoryService_.GetItem(purchaseId);
        var itemCount = itemState.safeCount.Value + purchaseValue;
        // A maximum of 0 or below means no limit; e.g. maximum 99 and 95 held: buying 5 gives 100
        // and throws, buying 4 gives 99 and passes.
        var hasLimit = itemMaxCount > 0;

        if (!hasLimit || itemCount <= itemMaxCount)
        {
            return;
        }

        switch (purchaseId)
        {
            case "jewel":
                throw StateOperationException.Create(50);
            default:
                throw StateOperationException.Create(53);
        }
    }

    public override Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        return Promise.Func(() =>
        {
            inventoryService_.IncreaseItem(purchaseId, purchaseValue);
            var result = inventoryService_.GetItem(purchaseId);
            // resultCount is the item's count after the increase, and itemId is the purchase id
            // itself.
            return UnifiedPurchaseResult.Make(purchaseId, result.safeCount.UnsafeValue, purchaseId);
        });
    }
}
