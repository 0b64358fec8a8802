/*
 * Switches between a premium and a non-premium layer. Initialize subscribes to the premium
 * checker's update event and applies the current state once. Unload, which the shop popup calls
 * from OnDestroy, removes that subscription.
 */
using UnityEngine;

public sealed class ShopHeartGroup : MonoBehaviour, IShopPopupComponent {
	[SerializeField]
	GameObject nonPremiumLayer;
	[SerializeField]
	GameObject premiumLayer;

	PremiumChecker premiumChecker_;

	void IShopPopupComponent.Initialize(ShopPopup popup) {
		premiumChecker_ = Backpack.Locator.Resolve<PremiumChecker>();
		premiumChecker_.OnPremiumUpdate += UpdateLayerVisibilities;
		UpdateLayerVisibilities();
	}

	void IShopPopupComponent.Unload() {
		if(premiumChecker_ != null) {
			premiumChecker_.OnPremiumUpdate -= UpdateLayerVisibilities;
		}
	}

	void UpdateLayerVisibilities() {
		bool isPremium = premiumChecker_.IsPremiumVersion;
		nonPremiumLayer.SetActive(!isPremium);
		premiumLayer.SetActive(isPremium);
	}
}
