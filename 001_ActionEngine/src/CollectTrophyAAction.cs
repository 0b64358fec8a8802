/*
 * Achievement action for trophies: Check returns the trophy total minus the recorded count,
 * clamped so a lower total adds nothing.
 */
using Backpack;
using UnityEngine;

public class CollectTrophyAAction : AchievementActionBase
{
    PlayerGameService gameService_;
    protected override void OnInitialize()
    {
        gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
    }
    public override int Check(object o)
    {
        // * 사전 조건
        int collectCount = gameService_.ComputeAllTrophyCount();
        int increment = Mathf.Max(0, collectCount - State.count);
        return increment;
    }
}
