/*
 * Moves the pin from the previous level to a newly reached level. Prepare closes the next level
 * object and sets Gray to 1 on the world object for that level, if there is one. It then centers
 * the scroller and pin on the previous level. Play waits half a second and plays the pin move, and
 * the UI command offers the new level. When no next level object exists, play and UI do nothing.
 */
using UnityEngine;
using System.Collections;

public sealed class WorldGoNextLevelSequence : WorldSequenceBase
{
    private int nextLevel_;
    private int prevLevel_;
    private bool noNextLevel_;

    public WorldGoNextLevelSequence(int nextLevel)
    {
        nextLevel_ = nextLevel;
        prevLevel_ = nextLevel - 1;
    }

    public override void OnPrepare()
    {
        var prevLevObj = Scene.GetLevelObject(prevLevel_);
        var nextLevObj = Scene.GetLevelObject(nextLevel_);

        if (nextLevObj != null)
        {
            nextLevObj.SetClosed();
        }

        var lastWorldObj = Scene.WorldMap.FindWorldObjectByLevel(nextLevel_);
        // 新しい惑星の場合。
        if (lastWorldObj != null)
        {
            // WorldBackground derives red as 1 minus Gray plus spread, so Gray 1 gives red 0 or
            // less.
            lastWorldObj.Gray = 1;
        }

        Scene.Scroller.CenterTo(prevLevObj.transform.position);
        Scene.playerPin.MoveToLevelObject(prevLevObj);

        // Stored here so that both later stages can skip when the next level object does not
        // exist.
        this.noNextLevel_ = (nextLevObj == null);
    }

    public override IEnumerator PlaySequence()
    {
        if (noNextLevel_)
        {
            yield break;
        }

        yield return new WaitForSeconds(0.5f);

        yield return Scene.playerPin.PlayGoNextLevel(nextLevel_);
    }

    public override IEnumerator InvokeUICommand()
    {
        if (noNextLevel_)
        {
            yield break;
        }

        Popup<GameStartPopup, GameStartPopupProp>
            .Create()
            .SetLevelId(LevelId.WorldLevel(nextLevel_))
            .Open()
            ;
    }
}
