/*
 * Base for purchase handlers: Initialize runs the OnInitialize hook, IsProcessable claims ids, the
 * availability check allows everything unless overridden, and Purchase does the work.
 */
using UnityPromise;

public abstract class PurchaseProcessorBase
{
    public void Initialize()
    {
        OnInitialize();
    }

    protected virtual void OnInitialize() { }

    public abstract bool IsProcessable(string purchaseId);

    public virtual void ThrowExceptionIfUnavailable(string purchaseId, int purchaseValue) { }

    public abstract Promise<UnifiedPurchaseResult> Purchase(string purchaseId, int purchaseValue, bool isBackgroundPurchase);
}
