/*
 * Achievement action for stars over all levels: Check returns the total star count minus the
 * recorded count, clamped at zero, so 12 stars against a count of 9 gives 3.
 */
using Backpack;
using UnityEngine;

public sealed class CollectStarAAction : AchievementActionBase
{
    PlayerGameService gameService_;
    protected override void OnInitialize()
    {
        gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
    }
    public override int Check(object o)
    {
        // * 사전 조건
        int collectCount = gameService_.ComputeAllStarCount();
        int increment = Mathf.Max(0, collectCount - State.count);
        return increment;
    }
}
