/*
 * Achievement action for a world whose levels are all star-cleared: the payload world id gives the
 * first and last level numbers at initialization.
 */
using Backpack;
using Puppy.WorldData;

public sealed class WorldStarClearAAction : AchievementActionBase
{
    private PlayerGameService gameService_;
    private int firstLevel_ = -1;
    private int lastLevel_ = -1;

    protected override void OnInitialize()
    {
        gameService_ = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();

        int worldId = (int)Data.payload;
        WorldDataManager worldDataManager = Locator.Resolve<WorldDataManager>();
        if (worldDataManager.IsPlayableWorld(worldId) == false)
        {
            return;
        }

        WorldData worldData = worldDataManager.GetWorldData(worldId);
        firstLevel_ = worldData.FirstLevel;
        lastLevel_ = worldData.LastLevel;
    }

    public override int Check(object o)
    {
        if (firstLevel_ < 0)
        {
            return 0;
        }

        // Both ends are included; one level that is not star-cleared returns 0, and otherwise one
        // step is added. An unplayable world leaves the bounds at -1, so Check always gives 0.
        for (int level = firstLevel_; level <= lastLevel_; level++)
        {
            LevelId levelId = LevelId.WorldLevel(level);
            if (gameService_.IsStarCleared(levelId) == false)
            {
                return 0;
            }
        }

        return 1;
    }
}
