/*
 * Plays the sequence shown when cube levels unlock. Create first does its setup at once, hiding
 * every cube pin, the cube controller and the next level, and parks the player pin one level back.
 * The returned action then shows a popup, pans to the first cube level, and pans back while the
 * pins pop in as the view reaches them. Finally it restores the controller and walks the player
 * pin forward.
 */
using ActionEngine;
using Backpack;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CubeLevelUnlockedAEX
{
    public static ActionBase Create(IAEScriptContext ctx)
    {
        var pstateMgr = Backpack.Locator.Resolve<PlayerStateManager>();
        var gservice = pstateMgr.GetService<PlayerGameService>();
        var gameState = gservice.GetGameState();

        var cubeLevels = gameState.cubeLevels;

        var cubeLevelObjs = new List<LevelObject2>();
        for (var i = 0; i < cubeLevels.Length; ++i)
        {
            var levObj = World3DScene.Instance.GetLevelObject(cubeLevels[i]);
            cubeLevelObjs.Add(levObj);
        }

        cubeLevelObjs.ForEach(x => x.SetCubePinVisible(false));
        // Turned off now and only switched back on inside the sequence, so its appear animation
        // starts from a hidden state.
        CubeLevelController.Instance.gameObject.SetActive(false);

        var dataMgr = Locator.Resolve<DataManager>();
        var playRuleProvider = dataMgr.GetProvider<PlayRuleDataProvider>();

        var playerPin = World3DScene.Instance.playerPin;

        var stayLevel = playRuleProvider.PlayRule.cube_level.start_level;
        // The player pin is placed one level before the start level, so that the closing
        // PlayGoNextLevel call visibly advances it onto that level.
        var moveLevel = stayLevel - 1;

        var stayLevelObj = World3DScene.Instance.GetLevelObject(stayLevel);
        var moveLevelObj = World3DScene.Instance.GetLevelObject(moveLevel);
        stayLevelObj.SetClosed();
        playerPin.MoveToLevelObject(moveLevelObj);

        // Index 0 is read, so cubeLevels must hold at least one entry.
        var firstCubeLevelObj = cubeLevelObjs[0];
        var scroller = World3DScene.Instance.Scroller;

        return AE.Sequence(
            AE.WaitCoroutine(() => CreateMessagePopup().OpenAndWait()),
            AE.WaitCoroutine(() => scroller.ScrollCenterTo(firstCubeLevelObj.transform.position + new Vector3(0, 0, -10), 3f)),
            AE.Delay(0.25f),
            AE.Parallel(
                AE.WaitCoroutine(() => scroller.ScrollCenterTo(stayLevelObj.transform.position, 4.5f)),
                AE.WaitCoroutine(() => ShowCubePins(cubeLevelObjs, scroller))
                ),
            AE.Delay(0.5f),
            AE.Script(() =>
            {
                CubeLevelController.Instance.gameObject.SetActive(true);
                SoundPlayer.Play("ManyStars", -1, 1f);
            }),
            CubeLevelController.Instance.AppearAEX.Create(null),
            AE.WaitCoroutine(() => World3DScene.Instance.playerPin.PlayGoNextLevel(stayLevelObj.Level))
            );
    }

    static MessagePopupProp CreateMessagePopup()
    {
        var options = Popup<MessagePopup, MessagePopupProp>.Create()
            .SetIcon(MessagePopupIcon.CUBE_LEVEL)
            .SetTitle(Locale.Text("worldmap_scene.cube_level_unlocked_title"))
            .SetMessage(Locale.Text("worldmap_scene.cube_level_unlocked_msg"));

        return options;
    }

    /// <summary>
    /// Polled once per frame until every pin has been revealed. Entries must be distinct: the loop
    /// ends only when the set's size reaches the list's size, and a duplicate is never added twice.
    /// </summary>
    static IEnumerator ShowCubePins(List<LevelObject2> levelObjs, WorldScroller scroller)
    {
        var shownObjs = new HashSet<LevelObject2>();

        while (levelObjs.Count > shownObjs.Count)
        {
            for (var i = 0; i < levelObjs.Count; ++i)
            {
                var levObj = levelObjs[i];
                if (shownObjs.Contains(levObj)) continue;

                var worldPos = levObj.transform.position;
                var scrollPos = scroller.ToCenterScrollPosition(worldPos);
                // A pin is revealed once the view is within 15 scroll units before it. For
                // example, at a current position of 10, a level at 24 shows, since 25 ≥ 24, but
                // one at 26 waits.
                var shouldShowPin = scroller.GetCurrentScrollPosition() + 15f >= scrollPos;

                if (!shouldShowPin) continue;

                levObj.SetCubePinVisible(true);
                levObj.CubePinAEX.Play();
                SoundPlayer.Play("LightStep", -1, 1f);

                shownObjs.Add(levObj);
            }

            yield return null;
        }
    }
}
