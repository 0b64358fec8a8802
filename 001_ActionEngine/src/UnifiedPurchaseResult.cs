/// <summary>
/// Plain result of a routed purchase; Make fills the fields, with resultCount defaulting to 0 and
/// itemId to null.
/// </summary>
public sealed class UnifiedPurchaseResult
{
    public string purchaseId;
    public int resultCount;
    public string itemId;

    public static UnifiedPurchaseResult Make(string purchaseId, int resultCount = 0, string itemId = null)
    {
        return new UnifiedPurchaseResult{
            purchaseId = purchaseId,
            resultCount = resultCount,
            itemId = itemId
        };
    }
}
