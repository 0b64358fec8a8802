/*
 * Describes one real-money product read from a datasheet entry: platform price strings, a USD
 * price, a type and availability flags. A store-supplied localized price can be set later, and it
 * takes priority when the display price is chosen.
 */
using System.Collections.Generic;

public sealed class IapProductData
{
    private string localizedPrice_;

    public IapProductData(string id, Dictionary<string, object> src)
    {
        Id = id;
        PurchaseId = src.GetValue<string>("purchase_id", null);
        PurchaseValue = src.GetValue<int>("purchase_value", 0);
        Price_iOS = src.GetValue<string>("price_ios", null);
        Price_Android = src.GetValue<string>("price_android", null);
        Price_USD = src.GetValue<int>("price_usd", 0);
        Tag = src.GetValue<string>("tag", null);

        var type = src.GetValue<string>("type", null);
        // Without a type, Type keeps the enum's default value; a present name must match an
        // IapProductType member exactly, or Enum.Parse throws.
        if (type != null)
        {
            Type = (IapProductType)System.Enum.Parse(typeof(IapProductType), type);
        }

        // Missing flags mean enabled and not social-only.
        Enabled = src.GetValue<bool>("enabled", true);
        IsSocialOnly = src.GetValue<bool>("isSocialOnly", false);
    }

    public string Id { get; private set; }
    public string PurchaseId { get; private set; }
    public int PurchaseValue { get; private set; }
    public string Price_iOS { get; private set; }
    public string Price_Android { get; private set; }
    public int Price_USD { get; private set; }
    public string Tag { get; private set; }
    public IapProductType Type { get; private set; }
    public bool Enabled { get; private set; }
    public bool IsSocialOnly { get; private set; }

    public bool IsConsumable()
    {
        return Type == IapProductType.CONSUMABLE;
    }

    public void SetLocalizedPrice(string localizedPrice)
    {
        localizedPrice_ = localizedPrice;
    }

    public string GetCurrentPlatformPrice()
    {
        // Until SetLocalizedPrice stores a value that HasValue accepts, the Android price string
        // is returned; Price_iOS is not used here.
        if (localizedPrice_.HasValue())
        {
            return localizedPrice_;
        }

        return Price_Android;
    }
}
