/*
 * Displays one jewel product and buys it through the in-app purchase manager. Setup, called by the
 * group, resolves the manager, fills the count and price, shows at most one tag banner and stores
 * the id. A click before Setup has stored an id does nothing. On purchase, the jewel bar is given
 * a fake count. After a 1-second delay, an icon flies from this item to the bar's jewel icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityPromise;

public sealed class ShopJewelItem : MonoBehaviour {
	[SerializeField]
	Image iconImage;
	[SerializeField]
	EvledorButton buyButton;
	[SerializeField]
	Text countText;
	[SerializeField]
	Text priceText;
	[SerializeField]
	GameObject mostPopularBar;
	[SerializeField]
	GameObject bestValueBar;
	[SerializeField]
	RectTransform priceLabel;

	string productId_;
	IapPurchaseManager iapPurchaseManager_;

	void Awake() {
		buyButton.SetClickHandler(OnBuyClick);
	}

	public void Setup(string productId) {
		iapPurchaseManager_ = Backpack.Locator.Resolve<IapPurchaseManager>();

		// get data
		IapProductData productData = iapPurchaseManager_.GetProductData(productId);
		if(productData == null) {return;}

		// set texts
		countText.text = productData.PurchaseValue.ToString();
		priceText.text = productData.GetCurrentPlatformPrice();

		// set tag banner visibilities
		bool mostPopular = productData.Tag == "most_popular";
		bool bestValue = productData.Tag == "best_value";
		bool tag = mostPopular || bestValue;
		mostPopularBar.SetActive(mostPopular);
		bestValueBar.SetActive(bestValue);

		// set price label position
		priceLabel.SetAnchorX(tag ? 35 : 0);

		// set variables
		this.productId_ = productId;
	}

	public void OnBuyClick() {
		if(productId_ == null) {return;}

		IapProductData productData = iapPurchaseManager_.GetProductData(productId_);
		iapPurchaseManager_.ExecutePurchase(productId_)
			.Then(x => {
				GameObject srcObj = iconImage.gameObject;
				GameObject dstObj = JewelBarController.instance.jewelIcon;

				// Fake update
				JewelBarController.instance.FakeUpdateCount(-productData.PurchaseValue, false);

				// play flying fx
				// 보석이 충분히 생겨나는 것을 눈으로 확인하고자 잠시 딜레이를 둔다
				return Promise.Delay(1.0f, true)
					.Then(() => {
						TopCanvas.instance.PlayFlyingItem(iconImage.sprite, srcObj, dstObj, true, 1.5f)
							.Finally(() => {
								JewelBarController.instance.FakeUpdateCount(0, true);
							})
							.Run();
					});
			})
			.WithSpinner()
			.HandleErrorMessages()
			// Abort 처리. 페이크 중단
			.Finally(() => {
				// This outer Finally also calls FakeUpdateCount(0, true), so the fake state is
				// cleared even when the purchase is aborted or fails.
				JewelBarController.instance.FakeUpdateCount(0, true);
			})
			.Run();
	}
}
