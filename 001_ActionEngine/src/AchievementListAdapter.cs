/*
 * Feeds the achievement list. The row count comes from the achievement data, and each row gets its
 * data entry plus the player's state for that entry's id.
 */
using UnityEngine;

public sealed class AchievementListAdapter : EvledorListAdapter<AchievementListItem>
{
    AchievementDataProvider provider_;
    PlayerAchievementService achievementService_;
    
    protected override void OnInitialize()
    {
        // Both lookups run once here, and they must be done before GetItemCount or OnFillItem is
        // called.
        provider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<AchievementDataProvider>();
        achievementService_ = Backpack.Locator.Resolve<PlayerStateManager>().GetService<PlayerAchievementService>();
    }

    public override int GetItemCount()
    {
        return provider_.GetAllAchievementsCount();
    }

    public override void OnFillItem(int index, AchievementListItem item)
    {
        var data = provider_.GetItemWithIndex(index);
        var state = achievementService_.GetState(data.id);
        item.SetData(data, state);
    }
}
