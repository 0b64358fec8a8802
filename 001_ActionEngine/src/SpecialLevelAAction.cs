/*
 * Achievement action for a hidden level: the payload names a set, and the level checked is that
 * set's hidden level at its extra-level count. Check adds one step once that level is completed,
 * and nothing when the payload is empty.
 */
using Backpack;

public sealed class SpecialLevelAAction : AchievementActionBase
{
    private string setId_;
    private PlayerLevelState levelState_;

    protected override void OnInitialize()
    {
        setId_ = (string)Data.payload;
        if (setId_ == null || setId_.Length <= 0)
        {
            return;
        }

        WorldDataManager worldDataManager = Locator.Resolve<WorldDataManager>();
        PlayerGameService gameService = Locator.Resolve<PlayerStateManager>().GetService<PlayerGameService>();
        int extraLevelCount = worldDataManager.GetExtraLevelCount(setId_);
        LevelId levelId = LevelId.HiddenLevel(setId_, extraLevelCount);
        levelState_ = gameService.GetLevelState(levelId);
    }
    public override int Check(object o)
    {
        if (levelState_ == null || levelState_.IsCompleted == false)
        {
            return 0;
        }
        return 1;
    }
}
