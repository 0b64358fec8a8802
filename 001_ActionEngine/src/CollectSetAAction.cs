/*
 * Achievement action for completed mascot sets: Check returns how far the completed set count is
 * ahead of the recorded state count, never below zero.
 */
using Backpack;
using UnityEngine;

public class CollectSetAAction : AchievementActionBase
{
    PlayerMascotService mascotService_;
    protected override void OnInitialize()
    {
        mascotService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerMascotService>();
    }
    public override int Check(object o)
    {
        // * 사전 조건
        int nowSetCount = mascotService_.GetCompletedSetCount();
        int increment = Mathf.Max(0, nowSetCount - State.count);
        return increment;
    }
}
