/*
 * Follows a hidden level. The UI command reopens the set's popup, then either offers the next
 * level of the set or, when the set is fully cleared, gives the special reward if one is due.
 * There is no animation stage.
 */
using System.Collections;

public sealed class WorldGoNextHiddenLevelSequence : WorldSequenceBase
{
    private string setId_;
    private int level_;

    public WorldGoNextHiddenLevelSequence(LevelId baseLevelId)
    {
        setId_ = baseLevelId.category;
        level_ = baseLevelId.level;
    }

    public override IEnumerator PlaySequence()
    {
        yield break;
    }

    public override IEnumerator InvokeUICommand()
    {
        HiddenLevelController.Instance.OpenPopup(setId_);

        var worldDataManager = Backpack.Locator.Resolve<WorldDataManager>();
        int levelCount = worldDataManager.GetExtraLevelCount(setId_);

        // Example: with 10 levels in the set, level 10 counts as all cleared, while level 7 offers
        // level 8.
        bool allCleared = level_ >= levelCount;
        if (!allCleared)
        {
            int nextLevel = level_ + 1;
            SpecialLevelHelper.OpenGameStartPopup(setId_, nextLevel);
        }
        else if (SpecialLevelHelper.CheckSpecialLevelReward())
        {
            // Runs the reward through the scene and waits for it to finish before the command
            // ends.
            yield return Scene.StartCoroutine(SpecialLevelHelper.GiveSpecialLevelReward());
        }
    }
}
