/*
 * Holds one in-game product from a datasheet entry: a missing purchase_id stays null, missing
 * numbers become 0, and the price type is lower-cased, or empty when absent.
 */
using System.Collections.Generic;

public sealed class GameProductData
{
    public string purchaseId;
    public int purchaseValue = 0;
    public int price = 0;
    public string priceType;

    public static GameProductData FromDict(Dictionary<string, object> src)
    {
        return new GameProductData()
        {
            purchaseId = src.GetValue<string>("purchase_id", null),
            purchaseValue = src.GetValue<int>("purchase_value", 0),
            price = src.GetValue<int>("price", 0),
            priceType = src.GetValue<string>("type", string.Empty).ToLowerInvariant(),
        };
    }
}
