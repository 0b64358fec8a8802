using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts a game product's price into the Text on the same object and picks a jewel or cube icon from
/// Resources by the product's price type. It runs once in Start, after Awake has resolved the
/// purchase manager. An empty product id shows 0 with the "free" type, which clears the icon.
/// </summary>
[RequireComponent(typeof (Text))]
[Obsolete("Use PriceTag instead")]
public class PriceLabel : MonoBehaviour {
    [SerializeField]
    private string gameProductId;
    [SerializeField]
    private Image iconImg;

    private Text priceText_;
    private GamePurchaseManager gamePurchaseManager_;

    private void Awake() {
        gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();
    }

    private void Start() {
        priceText_ = GetComponent<Text>();
        ApplyPrice();
    }

    private void ApplyPrice() {
        // for Unity nested prefab issue
        if (!gameProductId.HasValue()) {
            SetPrice(0);
            SetPriceType("free");
            return;
        }

        var productData = gamePurchaseManager_.GetProductData(gameProductId);

        // for Unity nested prefab issue
        if (productData == null) {
            // A product id with no data leaves the text and icon exactly as the prefab set them.
            return;
        }

        SetPrice(productData.price);
        SetPriceType(productData.priceType);
    }

    private void SetPrice(int price) {
        priceText_.text = price.ToString();
    }

    /// <summary>
    /// Any price type other than "jewel" or "cube", "free" included, clears the sprite; without an
    /// icon image assigned, only the text changes.
    /// </summary>
    private void SetPriceType(string priceType) {
        if (iconImg == null) {
            return;
        }

        Sprite iconSpr = null;

        if (priceType == "jewel") {
            iconSpr = Resources.Load<Sprite>("items/jewel");
        } else if (priceType == "cube") {
            iconSpr = Resources.Load<Sprite>("items/cube");
        }

        iconImg.sprite = iconSpr;
    }
}
