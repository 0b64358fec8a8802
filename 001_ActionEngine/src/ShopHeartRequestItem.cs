/*
 * Sends a heart request through the social gaming bridge once authorization passes, with a spinner
 * shown meanwhile. A confirmation message appears only when the bridge reports success; a false
 * result ends silently.
 */
using UnityEngine;

public sealed class ShopHeartRequestItem : MonoBehaviour {
	[SerializeField]
	EvledorButton buyButton;

	SocialGaming.IGamingBridge gamingBridge_;
	SocialGamingMediator socialGamingMediator_;

	void Awake() {
		gamingBridge_ = Backpack.Locator.Resolve<SocialGaming.IGamingBridge>();
		socialGamingMediator_ = Backpack.Locator.Resolve<SocialGamingMediator>();
		buyButton.SetClickHandler(OnBuyClick);
	}

	void OnBuyClick() {
		if(!socialGamingMediator_.CheckAuthorized(true)) { return; }

		gamingBridge_.SendHeartRequest()
			.Then(success => {
				if(!success) { return; }

				UIHelper.OpenPositiveMessage("inbox_popup.send_heart_req_complete");
			})
			.WithSpinner()
			.HandleErrorMessages()
			.Run();
	}
}
