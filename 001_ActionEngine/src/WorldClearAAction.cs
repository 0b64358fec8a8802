/*
 * Achievement action for clearing a world: the payload is a world id, and the level watched is
 * that world's last level. Check adds one step once that level is completed, and nothing when the
 * world was not playable at initialization.
 */
using Backpack;
using Puppy.WorldData;

public sealed class WorldClearAAction : AchievementActionBase
{
    PlayerLevelState levelState_;

	protected override void OnInitialize()
    {
        int worldId = (int)Data.payload;
        WorldDataManager worldDataManager = Locator.Resolve<WorldDataManager>();
        if(worldDataManager.IsPlayableWorld(worldId) == false)
        {
            return;
        }

        WorldData worldData = worldDataManager.GetWorldData(worldId);

        int lastLevel = worldData.LastLevel;
        PlayerGameService gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
        levelState_ = gameService.GetLevelState(LevelId.WorldLevel(lastLevel));
    }
    public override int Check(object o)
    {
        if (levelState_ == null)
        {
            return 0;
        }

        bool isCleared = levelState_.IsCompleted;
        return isCleared ? 1 : 0;
    }
}
