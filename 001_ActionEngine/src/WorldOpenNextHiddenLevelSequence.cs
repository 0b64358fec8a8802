/*
 * Reopens the hidden-level popup for the set of the level just left. It plays no animation and
 * keeps only the set id.
 */
using System.Collections;

public sealed class WorldOpenNextHiddenLevelSequence : WorldSequenceBase
{
    private string setId_;

    public WorldOpenNextHiddenLevelSequence(LevelId baseLevelId)
    {
        setId_ = baseLevelId.category;
    }

    public override IEnumerator PlaySequence()
    {
        yield break;
    }

    public override IEnumerator InvokeUICommand()
    {
        HiddenLevelController.Instance.OpenPopup(setId_);
        yield break;
    }
}
