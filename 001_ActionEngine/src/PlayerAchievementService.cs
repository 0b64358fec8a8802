/*
 * Tracks achievement progress on player state and pays out rewards. Progress is added per
 * achievement, or by an action name that the data provider maps to several achievements. Progress
 * stops at the achievement's maxSteps, which marks it achieved. A separate claim step then grants
 * the jewel reward through the inventory service. Subscribers to OnUpdate are told after each
 * change.
 */
using UnityEngine;

public sealed class PlayerAchievementService : PlayerStateServiceBase
{
    public event System.Action OnUpdate;

    AchievementDataProvider provider_;
    PlayerInventoryService inventoryService_;

    /// <summary>
    /// Both references are resolved once here, so the provider and the inventory service must be
    /// available when this service is first requested.
    /// </summary>
    protected override void OnInitialize()
    {
        provider_ = DataManager.GetProvider<AchievementDataProvider>();
        inventoryService_ = ServiceManager.GetService<PlayerInventoryService>();
    }

    public PlayerAchievementState GetState(string idx) =>
        RootState.GetAchievement(idx);

    public void IncreaseByAction(string actionName, int count)
    {
        var toIncrease = provider_.GetItemsByAction(actionName);
        // If the provider has no entry for the action, nothing happens and no event fires. A
        // non-null list fires OnUpdate once, even if no achievement changed.
        if (toIncrease == null) return;

        for (int i = 0; i < toIncrease.Count; ++i) 
        {
            IncreaseAchievement(toIncrease[i].id, count, emitEvents: false);
        }

        if (OnUpdate != null) OnUpdate();
    }

    public void IncreaseAchievement(string idx, int count, bool emitEvents = true)
    {
        var data = provider_.GetItem(idx);
        var state = GetState(idx);

        if (state.achieved) return;

        var increaseCount = count;

        // Progress is clamped to what is left. With maxSteps 10, count 8 and count argument 5, the
        // remainder is 2, so only 2 is added, count reaches 10 and the achievement is marked
        // achieved.
        var remainder = Mathf.Max(0, data.maxSteps - state.count);
        increaseCount = Mathf.Min(increaseCount, remainder);

        // Zero or negative counts, and achievements already at maxSteps, change nothing and fire
        // no event.
        if (increaseCount <= 0) return;

        state.count += increaseCount;
        if (state.count >= data.maxSteps) 
        {
            state.count = data.maxSteps;
            state.achieved = true;
            state.achievedDate = PlayerStateManager.UtcNow;
        }
        state.MarkDirty();

        if (emitEvents && OnUpdate != null) OnUpdate();
    }

    public int GetAllCompletedCount()
    {
        var count = 0;
        var allIds = provider_.GetAllAchievementIds();
        for (var i = 0; i < allIds.Count; ++i)
        {
            var state = RootState.GetAchievement(allIds[i]);
            if (state.achieved) count += 1;
        }

        return count;
    }


    public void ClaimAchievement(string idx)
    {
        var playerState = GetState(idx);
        // Claiming is allowed once, and only after the achievement is achieved; any other state
        // throws.
        if (playerState.claimed || !playerState.achieved)
        {
            throw StateOperationException.Create(StateOperation.Achievement);
        }

        var itemData = provider_.GetItem(idx);
        var rewardData = provider_.GetReward(itemData.reward);

        // Jewels are granted before claimed is set, so if IncreaseJewel throws, the achievement
        // stays claimable.
        inventoryService_.IncreaseJewel(rewardData.jewel);

        playerState.claimed = true;
        playerState.MarkDirty();

        if (OnUpdate != null) OnUpdate();
    }

    public bool HasUnclaimedAchievements()
    {
        var ids = provider_.GetAllAchievementIds();
        for (int i = 0; i < ids.Count; ++i)
        {
            var playerState = RootState.GetAchievement(ids[i]);
            if (playerState.achieved && playerState.claimed == false)
            {
                return true;
            }
        }
        return false;
    }
}
