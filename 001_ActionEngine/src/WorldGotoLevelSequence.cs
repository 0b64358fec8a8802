/*
 * Centers on the base level. When asked, and when the next level object exists, it scrolls to the
 * next level with half-second pauses before and after, then opens that level's game start popup.
 */
using UnityEngine;
using System.Collections;

public sealed class WorldGotoLevelSequence : WorldSequenceBase
{
    private int baseLevel_;
    private int nextLevel_;
    private bool playNextLevel_;

    public WorldGotoLevelSequence(int baseLevel, bool playNextLevel)
    {
        // The base level is clamped to at least 1; base 0 becomes 1 with next level 2.
        this.baseLevel_ = Mathf.Max(baseLevel, 1);
        this.nextLevel_ = this.baseLevel_ + 1;

        this.playNextLevel_ = playNextLevel;
    }

    public override void OnPrepare()
    {
        var baseLevObj = Scene.GetLevelObject(baseLevel_);
        Scene.Scroller.CenterTo(baseLevObj.transform.position);

        var nextLevObj = Scene.GetLevelObject(nextLevel_);
        if (nextLevObj == null)
        {
            // A missing next level turns off both the scroll and the popup, even when the
            // constructor asked for them.
            this.playNextLevel_ = false;
        }
    }

    public override IEnumerator PlaySequence()
    {
        if (!playNextLevel_)
        {
            yield break;
        }

        var nextLevObj = Scene.GetLevelObject(nextLevel_);

        yield return new WaitForSeconds(0.5f);

        yield return Scene.Scroller.ScrollCenterTo(nextLevObj.transform.position);

        yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator InvokeUICommand()
    {
        if (!playNextLevel_)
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
