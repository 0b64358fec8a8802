/*
 * Shows a price for either an in-game product or an in-app purchase product, chosen by
 * productType. Awake resolves both purchase managers and fills the label from the serialized
 * settings, and SetProduct replaces those settings and refreshes. Game products show a jewel or
 * cube sprite beside the number, IAP products show the platform price string with no icon, and a
 * missing product shows "Unavailable" with the icon hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class PriceTag : MonoBehaviour {
    [SerializeField]
    private Image iconImg;
    [SerializeField]
    private Sprite jewelIcon;
    [SerializeField]
    private Sprite cubeIcon;
    [SerializeField]
    private Text priceText;

    [Header("Product")]
    [SerializeField]
    private ProductType productType;
    [SerializeField]
    private string productId;

    private GamePurchaseManager gamePurchaseManager_;
    private IapPurchaseManager iapPurchaseManager_;

    public enum ProductType {
        GAME = 0,
        IAP = 1,
    }

    private void Awake() {
        gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();
        iapPurchaseManager_ = Backpack.Locator.Resolve<IapPurchaseManager>();

        UpdateLabel();
    }

    /// <summary>
    /// Relies on Awake having run, because UpdateLabel uses the managers resolved there.
    /// </summary>
    public void SetProduct(ProductType productType, string productId) {
        this.productType = productType;
        this.productId = productId;

        UpdateLabel();
    }

    private void UpdateLabel() {
        if (productType == ProductType.GAME) {
            UpdateLabelForGame();
        } else if (productType == ProductType.IAP) {
            UpdateLabelForIap();
        }
    }

    private void UpdateLabelForGame() {
        var productData = gamePurchaseManager_.GetProductData(productId);

        if (productData == null) {
            iconImg.gameObject.SetActive(false);
            priceText.text = "Unavailable";
            return;
        }

        iconImg.gameObject.SetActive(true);
        // Price types other than "jewel" and "cube" give a null sprite while the image itself
        // stays active.
        iconImg.sprite = GetIcon(productData.priceType);
        priceText.text = productData.price.ToString();
    }

    private void UpdateLabelForIap() {
        var productData = iapPurchaseManager_.GetProductData(productId);

        if (productData == null) {
            iconImg.gameObject.SetActive(false);
            priceText.text = "Unavailable";
            return;
        }

        iconImg.gameObject.SetActive(false);
        priceText.text = productData.GetCurrentPlatformPrice();
    }

    private Sprite GetIcon(string priceType) {
        if (priceType == "jewel") {
            return jewelIcon;
        } else if (priceType == "cube") {
            return cubeIcon;
        } else {
            return null;
        }
    }
}
