/*
 * Routes a purchase id to the first registered processor whose IsProcessable accepts it, both for
 * the availability check and for the purchase. Every processor is created and initialized in the
 * constructor in a fixed order, and only the inventory fall-back claims ids that no earlier entry
 * matched.
 */
using System.Collections.Generic;
using UnityPromise;

public sealed class UnifiedPurchaseProcessor
{
    private readonly List<PurchaseProcessorBase> purchaseProcessors_ = new List<PurchaseProcessorBase>();

    public UnifiedPurchaseProcessor()
    {
        RegisterPurchaseProcessors();
    }

    private void RegisterPurchaseProcessors()
    {
        // 이 중에 하나만 처리될 수 있도록 리스트 순서 중요함
        RegisterPurchaseProcessor(new InstantActionPurchaseProcessor());
        RegisterPurchaseProcessor(new HeartRefillPurchaseProcessor());
        RegisterPurchaseProcessor(new HeartTimePurchaseProcessor());
        RegisterPurchaseProcessor(new HeartPurchaseProcessor());
        RegisterPurchaseProcessor(new MascotSpinPurchaseProcessor());
        RegisterPurchaseProcessor(new PremiumUpgradePurchaseProcessor());

        // 아래 processor는 fall-back 처리이므로 항상 마지막에 등록해야 함
        RegisterPurchaseProcessor(new InventoryItemPurchaseProcessor());
    }

    private void RegisterPurchaseProcessor(PurchaseProcessorBase processor)
    {
        // Initialize runs right after registration, so each processor's services are resolved
        // before the first routed call.
        purchaseProcessors_.Add(processor);
        processor.Initialize();
    }

    public void ThrowExceptionIfUnavailable(string purchaseId, int purchaseValue)
    {
        foreach (var processor in purchaseProcessors_)
        {
            if (!processor.IsProcessable(purchaseId))
            {
                continue;
            }

            // Only the first match checks; e.g. "heart" stops at HeartPurchaseProcessor and never
            // reaches the inventory cap check.
            processor.ThrowExceptionIfUnavailable(purchaseId, purchaseValue);
            break;
        }
    }

    public Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase)
    {
        // Zero or negative amounts skip every processor, and callers receive a null result.
        if (purchaseValue <= 0)
        {
            return Promise.Resolve((UnifiedPurchaseResult)null);
        }

        foreach (var processor in purchaseProcessors_)
        {
            if (!processor.IsProcessable(purchaseId))
            {
                continue;
            }

            return processor.Purchase(purchaseId, purchaseValue, isBackgroundPurchase);
        }

        return Promise.Reject<UnifiedPurchaseResult>(StateOperationException.Create(201));
    }
}
