/*
 * Grants a heart for watching a reward video in the shop. A click first checks that hearts can be
 * refilled. The reward callback then runs a sequence: a 2-second delay under a spinner, then
 * pausing the heart bar and granting the heart, then the flying heart effect.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityPromise;

public sealed class ShopHeartAdItem : MonoBehaviour {
	[SerializeField]
	EvledorButton buyButton;
	[SerializeField]
	GameObject heartObj;

	PlayerHeartService heartService_;
	PlayerRewardVideoService rewardVideoService_;

	void Awake() {
		PlayerStateManager psm  = Backpack.Locator.Resolve<PlayerStateManager>();
		heartService_ = psm.GetService<PlayerHeartService>();
		rewardVideoService_ = psm.GetService<PlayerRewardVideoService>();

		buyButton.SetClickHandler(OnBuyClick);
	}

	void OnBuyClick() {
		if(!heartService_.IsHeartRefillable()) {
			UIHelper.OpenOpErrorMessage(51);
			return;
		}

		RewardVideoHelper.OpenRewardVideo("shop_heart", (Reward reward) => {
			Promise.Sequence(
				// 하트를 준다
				Promise.Delay(2f, true)
					.WithSpinner(),

				Promise.Action(() => {
					// 하트바 업데이트 일시 중단, 하트를 준 다음 하나씩 올리기
					HeartBarController.instance.DisableUpdate();

					// 보상 주기
					rewardVideoService_.GetHeart();
				}),
				TopCanvas.instance.PlayFlyingHeart(heartObj)
			)
			.Finally(() => {
				// Runs in Finally so the heart bar resumes updating even if a step of the sequence
				// fails.
				HeartBarController.instance.EnableUpdate();
			})
			.Run();
		});
	}
}
