/*
 * Builds the result-screen animation. It resets the score, best-score, tag label, trophy and gacha
 * widgets at once, then returns one parallel action. That action runs the score counter (then the
 * best-score flight when the score is a record), the trophy and star animations, and a delayed
 * tail that shows the tag label, flies bonus cubes and offers the gacha panel. Sub-animations come
 * from scripts held in the context and are built with a null argument. The cube flight subscribes
 * two static listeners, which remove themselves when any popup opens or a scene loads.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GameResultAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var cubeParentTr = ctx.GetTransform("$cube_parent_tr");
        var scoreTextGo = ctx.GetGameObject("$score_text_go");
        var bestScoreTextGo = ctx.GetGameObject("$best_score_text_go");
        var tagLabelGo = ctx.GetGameObject("$tag_label_go");
        var fstTrophyGo = ctx.GetGameObject("$trophy_0_go");
        var sndTrophyGo = ctx.GetGameObject("$trophy_1_go");
        var gachaPanelGo = ctx.GetGameObject("$gacha_panel_go");
        var isBestScore = ctx.GetBool("$is_best_score");
        var playTagLabel = ctx.GetBool("$play_tag_label");
        var bonusCube = ctx.GetInt("$bonus_cube");
        var oldBestScore = ctx.GetInt("$old_best_score");
        var numStars = ctx.GetInt("$stars");
        var scoreAction = ctx.GetAEScript("$score_action");
        var bestScoreAction = ctx.GetAEScript("$best_score_action");
        var trophyAction = ctx.GetAEScript("$trophy_action");
        var starAction = ctx.GetAEScript("$star_action");
        var tagLabelAction = ctx.GetAEScript("$tag_label_action");

        var gachaPanel = gachaPanelGo.GetComponent<GachaPanel>();
        var parallel = AE.Parallel();
        // These resets run while the action is being built, before it is played, so the widgets
        // start blank even if playback begins later.
        scoreTextGo.GetComponent<Text>().text = "0";
        bestScoreTextGo.GetComponent<Text>().text = oldBestScore.ToString();
        tagLabelGo.SetActive(false);
        fstTrophyGo.SetActive(false);
        sndTrophyGo.SetActive(false);
        gachaPanel.Hide();

        var mainSeq = AE.Sequence();
        mainSeq.AddAction(scoreAction.Create(null));
        if (isBestScore) {
            mainSeq.AddAction(bestScoreAction.Create(null));
        }

        parallel.AddAction(mainSeq);
        parallel.AddAction(trophyAction.Create(null));
        parallel.AddAction(starAction.Create(null));

        // 1 star gives a 1.0 s wait, 2 stars give 1.5 s and 3 stars give 2.8 s; any other count,
        // such as 0, adds no wait.
        var gachaPanelAppearDelay = 0.0f;
        if (numStars == 1) {
            gachaPanelAppearDelay = 1.0f;
        }
        else if (numStars == 2) {
            gachaPanelAppearDelay = 1.5f;
        }
        else if (numStars == 3) {
            gachaPanelAppearDelay = 2.8f;
        }

        var seq = AE.Sequence(AE.Delay(gachaPanelAppearDelay));
        if (playTagLabel) {
            seq.AddAction(tagLabelAction.Create(null));
        }

        if (bonusCube > 0) {
            seq.AddAction(AE.Script(() => {
                // The top canvas may be gone by the time this runs. In that case the cube flight
                // and the listener registration are both skipped.
                if (TopCanvas.instance == null) {
                    return;
                }

                TopCanvas.instance.PlayCollectingCubes(cubeParentTr, bonusCube, 1.0f, 0f);
                PopupSystem.OnAnyPopupOpen += PopupSystem_OnAnyPopupOpen;
                SceneLoader.OnLoadScene += SceneLoader_OnLoadScene;
            }));
        }

        seq.AddAction(AE.Script(() => {
            gachaPanel.ShowIfAble();
        }));
        parallel.AddAction(seq);

        return parallel;
    }

    /// <summary>
    /// Opening any popup stops the cube flight and removes both listeners, so neither handler runs
    /// again for this registration.
    /// </summary>
    static void PopupSystem_OnAnyPopupOpen() {
        if (TopCanvas.instance != null) {
            TopCanvas.instance.KillCollectingCubes(false);
        }
        UnregisterListeners();
    }

    static void SceneLoader_OnLoadScene(string obj) {
        UnregisterListeners();
    }

    static void UnregisterListeners() {
        PopupSystem.OnAnyPopupOpen -= PopupSystem_OnAnyPopupOpen;
        SceneLoader.OnLoadScene -= SceneLoader_OnLoadScene;
    }

}
