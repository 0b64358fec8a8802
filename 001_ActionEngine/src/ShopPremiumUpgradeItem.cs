/*
 * Shop entry for the premium upgrade. Awake must run first: it resolves IapPurchaseManager, wires
 * the buy, help and close handlers, and hides the help layer. Help and close swap visibility
 * between the help layer and the help button. Buying runs a purchase chain with a spinner and
 * error messages. The chain opens a positive message, and when that message closes it reloads
 * WorldMapScene if that is the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class ShopPremiumUpgradeItem : MonoBehaviour
{
    [SerializeField] private EvledorButton buyButton = null;
    [SerializeField] private EvledorButton helpButton = null;
    [SerializeField] [Header("Help Layer")] private GameObject helpLayer = null;
    [SerializeField] private EvledorButton helpCloseButton = null;

    private IapPurchaseManager iapPurchaseManager_;

    void Awake()
    {
        this.iapPurchaseManager_ = Backpack.Locator.Resolve<IapPurchaseManager>();

        this.buyButton.SetClickHandler(this.OnBuyClick);
        this.helpButton.SetClickHandler(this.OnHelpClick);
        this.helpCloseButton.SetClickHandler(this.OnHelpCloseClick);

        this.helpLayer.SetActive(false);
    }

    private void OnHelpClick()
    {
        this.helpLayer.SetActive(true);
        this.helpButton.gameObject.SetActive(false);
    }

    private void OnHelpCloseClick()
    {
        this.helpLayer.SetActive(false);
        this.helpButton.gameObject.SetActive(true);
    }

    private void OnBuyClick()
    {
        this.iapPurchaseManager_.ExecutePurchase(IapProductIds.PREMIUM_UPGRADE)
            .Then(() =>
            {
                UIHelper.OpenPositiveMessage("shop_popup.purchased_premium_msg", () =>
                {
                    // The scene is checked when the message closes, not when the purchase started.
                    if (SceneManager.GetActiveScene().name == "WorldMapScene")
                    {
                        SceneLoader.Load("WorldMapScene");
                    }
                });
            })
            .WithSpinner()
            .HandleErrorMessages()
            .Run();
    }
}
