/*
 * Shows one game-currency product with its count and price, and buys it on click without a prompt.
 * Initialize, called by the shop popup, must run before any click, because it resolves the
 * purchase manager and records the icon's starting scale. On success, the icon and the count both
 * play the same wave action. Any earlier waves are killed first, so quick repeated buys don't
 * stack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 버튼 하나와 수량 정보로 이루어진 아이템 배너
/// </summary>
public class ShopItemBuyButton : MonoBehaviour, IShopPopupComponent {
	[SerializeField]
	string productId;
	[SerializeField]
	EvledorButton button;
	[SerializeField]
	Text countText;
	[SerializeField]
	Text priceText;

	[SerializeField]
	GameObject itemIcon;
	[SerializeField]
	GameObject itemCount;

	GamePurchaseManager gamePurchaseManager_;
	ActionConverter oldIconAction_, oldCountAction_;
	float itemIconInitialScale_ = 1;

	public void Initialize(ShopPopup popup) {
		// controllers
		gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();

		button.SetClickHandler(OnBuyClick);

		// 컴포넌트 초기화
		itemIconInitialScale_ = itemIcon.transform.localScale.x;

		GameProductData productData = gamePurchaseManager_.GetProductData(productId);
		// With no product data, the texts stay as authored, but the click handler has already been
		// set.
		if(productData == null) {return;}

		countText.text = Locale.Format("shop_popup.item_buy_count", productData.purchaseValue);
		priceText.text = productData.price.ToString();
	}

	public void Unload() { }

	void OnBuyClick() {
		gamePurchaseManager_.ExecutePurchaseWithoutAsk(productId)
			// 즉시 아이콘 이펙트 처리
			.Then(() => {
				float normalScale = itemIconInitialScale_;
				float bigScale = itemIconInitialScale_ * 1.5f;

				if(oldIconAction_ != null) {
					oldIconAction_.Kill();
				}

				if(oldCountAction_ != null) {
					oldCountAction_.Kill();
				}

				oldIconAction_ = ActionConverter.load(ActionManager.Get("action_icon_wave"), new Dictionary<string, object>() {
					{ "self", itemIcon },
					{ "$normal_val", normalScale },
					{ "$big_val", bigScale }
				})
				.SetUnscaled(true)
				.Play();

				oldCountAction_ = ActionConverter.load(ActionManager.Get("action_icon_wave"), new Dictionary<string, object>() {
					{ "self", itemCount },
					{ "$normal_val", normalScale },
					{ "$big_val", bigScale }
				})
				.SetUnscaled(true)
				.Play();
			})
			.HandleErrorMessages()
			.Run();
	}
}
