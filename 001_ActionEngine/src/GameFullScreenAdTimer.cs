/*
 * Reports whether the play rule's full-screen ad interval in seconds has passed since
 * ResetAdTimer. Initialize must run first. Before the first reset, the timer counts from time 0.
 */
using UnityEngine;
using Backpack;

public sealed class GameFullScreenAdTimer
{
    PlayRuleDataProvider playRuleProvider_;

    float startTime_;

    public void Initialize()
    {
        var dataManager = Locator.Resolve<DataManager>();
        playRuleProvider_ = dataManager.GetProvider<PlayRuleDataProvider>();
    }

    public void ResetAdTimer()
    {
        startTime_ = Time.time;
    }

    public bool CheckShouldWatchAd()
    {
        float diff = Time.time - startTime_;
        bool shoudlWatchAd = diff >= playRuleProvider_.PlayRule.game_fullscreen_ad_timer_sec;

        return shoudlWatchAd;
    }
}
