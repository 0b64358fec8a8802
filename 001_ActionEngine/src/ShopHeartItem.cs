/*
 * Buys the configured heart product without a confirmation prompt and plays a flying heart on
 * success. Heart bar updates are paused before the purchase and resumed in Finally, whatever the
 * outcome.
 */
using UnityEngine;

public sealed class ShopHeartItem : MonoBehaviour {
	[SerializeField]
	string gameProductId;
	[SerializeField]
	EvledorButton buyButton;
	[SerializeField]
	GameObject heartIcon;

	GamePurchaseManager gamePurchaseManager_;

	void Awake() {
		gamePurchaseManager_ = Backpack.Locator.Resolve<GamePurchaseManager>();
		buyButton.SetClickHandler(OnBuyClick);
	}

	void OnBuyClick() {
		HeartBarController.instance.DisableUpdate();

		gamePurchaseManager_.ExecutePurchaseWithoutAsk(gameProductId)
			.Then(x => TopCanvas.instance.PlayFlyingHeart(heartIcon))
			.Finally(() => HeartBarController.instance.EnableUpdate())
			.HandleErrorMessages()
			.Run();
	}
}
