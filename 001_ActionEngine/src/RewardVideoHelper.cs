using System;
using Backpack;
using GoogleMobileAds.Api;

/// <summary>
/// Shows a rewarded video and hands its reward to the caller; a video that can't be shown opens
/// the "no available ads" message instead.
/// </summary>
public static class RewardVideoHelper
{
    /// <summary>
    /// Debug switch: while true every video fails as if none were loaded.
    /// </summary>
    public static bool makeAdFailed = false;

    /// <summary>
    /// The tag names the place that offers the video (shop_heart, no_heart, game_over, hint,
    /// free_cube) for the logs. onRewarded runs only when the video grants its reward.
    /// </summary>
    public static void OpenRewardVideo(string tag, Action<Reward> onRewarded)
    {
        LogMediator.LogEvent("ad", "reward_video", tag);

        if (makeAdFailed)
        {
            UIHelper.OpenNoAdMsg();
            return;
        }

        var videoAdHelper = Locator.Resolve<VideoAdHelper>();
        videoAdHelper.ShowRewardedVideo(
            reward =>
            {
                LogMediator.LogEvent("ad", "reward_video_rewarded", tag);
                if (onRewarded != null)
                {
                    onRewarded(reward);
                }
            },
            UIHelper.OpenNoAdMsg);
    }

    /// <summary>
    /// The shop's free cubes: after the video the player gets the cubes set in the play rule.
    /// </summary>
    public static void PlayAndGetFreeCube()
    {
        OpenRewardVideo("free_cube", reward =>
        {
            var rewardVideoService = Locator.Resolve<PlayerStateManager>().GetService<PlayerRewardVideoService>();
            int count = rewardVideoService.GetRewardCube();

            Popup<ItemGetPopup, ItemGetPopupProp>.Create()
                .SetItemId("cube")
                .SetItemCount(count)
                .Open();
        });
    }
}
