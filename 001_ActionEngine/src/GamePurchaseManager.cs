/*
 * Builds a catalog of game-currency products from datasheet data plus one generated entry per
 * mascot, then buys them through the shared purchase processor and deducts jewels or cubes.
 * Initialize must run before any lookup. A purchase checks that the product exists and that the
 * balance covers it, logs, asks the processor to purchase, takes the money once the purchase
 * resolves, and finally saves local state without a cloud upload.
 */
using System;
using System.Collections.Generic;
using UnityPromise;

public sealed class GamePurchaseManager
{
    private GameManager gameManager_;
    private UnifiedPurchaseProcessor purchaseProcessor_;
    private PlayerInventoryService inventoryService_;

    private readonly Dictionary<string, GameProductData> products_ = new Dictionary<string, GameProductData>();

    public static string GetMascotProductId(string mascotId)
    {
        return "mascot_" + mascotId;
    }

    public void Initialize(GameManager gameManager, DataManager dataManager, UnifiedPurchaseProcessor purchaseProcessor, PlayerStateManager playerStateManager, Dictionary<string, object> gameProductData)
    {
        gameManager_ = gameManager;
        purchaseProcessor_ = purchaseProcessor;
        inventoryService_ = playerStateManager.GetService<PlayerInventoryService>();

        // Clearing lets Initialize run again; datasheet keys must not collide with generated
        // mascot keys, because Dictionary.Add throws on duplicates.
        products_.Clear();

        foreach (var pair in gameProductData)
        {
            products_.Add(pair.Key, GameProductData.FromDict(pair.Value as Dictionary<string, object>));
        }

        // The datasheet must contain "mascot_default", otherwise the indexer throws
        // KeyNotFoundException; its price and type are copied to every mascot.
        var defaultMascotProductData = products_["mascot_default"];

        MascotDataProvider mascotDataProvider = dataManager.GetProvider<MascotDataProvider>();

        List<string> mascotIdList = mascotDataProvider.GetMascotIds();
        for (int i = 0; i < mascotIdList.Count; i++)
        {
            string mascotId = mascotIdList[i];

            string mascotProductId = GetMascotProductId(mascotId);

            // Each mascot is sold as one item priced like the default, so mascot "cat" becomes
            // product "mascot_cat".
            GameProductData productData = new GameProductData();

            productData.purchaseId = PlayerInventoryService.MascotIdToItemId(mascotId);
            productData.purchaseValue = 1;
            productData.price = defaultMascotProductData.price;
            productData.priceType = defaultMascotProductData.priceType;

            products_.Add(mascotProductId, productData);
        }
    }

    /// <summary>
    /// Returns null for an unknown product id.
    /// </summary>
    public GameProductData GetProductData(string productId)
    {
        GameProductData productData = null;

        products_.TryGetValue(productId, out productData);

        return productData;
    }

    public Promise<UnifiedPurchaseResult> ExecutePurchaseWithoutAsk(string productId)
    {
        return ExecutePurchase(productId);
    }

    private Promise<UnifiedPurchaseResult> ExecutePurchase(string productId)
    {
        GameProductData productData = GetProductData(productId);
        if (productData == null)
        {
            // An unknown product rejects with a null reason instead of an exception.
            return Promise.Reject<UnifiedPurchaseResult>(null);
        }

        if (!HasMoney(productData.priceType, productData.price))
        {
            return Promise.Reject<UnifiedPurchaseResult>(StateOperationException.NotEnoughMoney(productData.priceType));
        }

        LogMediator.LogEvent("item", "buy", productId);

        // Finally saves whether the purchase resolved or rejected; false skips the cloud upload.
        return BuyGameProduct(productData).Finally(() => gameManager_.SavePersistentStates(false));
    }

    public Promise<UnifiedPurchaseResult> BuyGameProduct(GameProductData productData)
    {
        try
        {
            // The availability check comes first, and anything it throws is turned into a rejected
            // promise instead of reaching the caller.
            purchaseProcessor_.ThrowExceptionIfUnavailable(productData.purchaseId, productData.purchaseValue);
        }
        catch (Exception ex)
        {
            return Promise.Reject<UnifiedPurchaseResult>(ex);
        }

        return purchaseProcessor_.Purchase(productData.purchaseId, productData.purchaseValue, false)
            .Then(() =>
            {
                // Money is deducted inside Then, so it is taken only after the processor's
                // purchase resolves.
                ConsumeMoney(productData.priceType, productData.price);
            });
    }

    public bool IsBuyable(string productId)
    {
        GameProductData data = GetProductData(productId);
        return HasMoney(data.priceType, data.price);
    }

    private bool HasMoney(string priceType, int price)
    {
        // Any type other than jewel or cube, including "free", counts as a balance of 0, so it
        // passes only when the price is 0 or less.
        int count = 0;

        if (priceType == "jewel")
        {
            count = inventoryService_.Jewel.safeCount.Value;
        }
        else if (priceType == "cube")
        {
            count = inventoryService_.Cube.safeCount.Value;
        }

        return count >= price;
    }

    public void ConsumeMoney(string priceType, int price)
    {
        if (priceType == "jewel")
        {
            inventoryService_.ConsumeJewel(price);
        }
        else if (priceType == "cube")
        {
            inventoryService_.ConsumeCube(price);
        }
        else if (priceType != "free")
        {
            throw StateOperationException.Create(6);
        }
    }
}
