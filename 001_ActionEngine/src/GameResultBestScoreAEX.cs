/*
 * Animates a new best score. A copy of the score starts on a separate text at a fixed position,
 * arcs over to the best-score label while growing and then shrinking to nothing. The label then
 * takes the value and does a short squash-and-stretch bounce, with its vertical bounce starting
 * 0.05 s after the horizontal one.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GameResultBestScoreAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var actionTextGo = ctx.GetGameObject("$action_text_go");
        var scoreTextGo = ctx.GetGameObject("$score_text_go");
        var score = ctx.GetInt("$score");

        var actionTextTr = actionTextGo.GetComponent<RectTransform>();
        var scoreTextTr = scoreTextGo.GetComponent<RectTransform>();
        var actionText = actionTextGo.GetComponent<Text>();
        var scoreText = scoreTextGo.GetComponent<Text>();
        // The flight lasts 1 s. X moves linearly, while Y rises 50 units in 0.75 s and then drops
        // to 15 below the label in 0.25 s. Scale follows the same 0.75/0.25 split, up to 1.5 and
        // then down to 0. The label positions used as targets are read when the action is built,
        // not when it plays.
        return AE.Sequence(
            AE.Script(() => {
                actionText.text = score.ToString();
                actionTextGo.SetActive(true);
                actionTextTr.localScale = Vector3.one;
                actionTextTr.anchoredPosition = new Vector2(-164.6f, -3.05f);
            }),
            AE.Parallel(
                actionTextTr.AELocalMoveX(scoreTextTr.localPosition.x + 0.4f, 1.0f).SetEasing(Easings.Linear),
                AE.Sequence(
                    actionTextTr.AELocalMoveY(50, 0.75f).SetRelative(true).SetEasing(Easings.QuadOut),
                    actionTextTr.AELocalMoveY(scoreTextTr.localPosition.y - 15f, 0.25f).SetEasing(Easings.QuadIn)
                ),
                AE.Sequence(
                    actionTextTr.AEScale(1.5f, 0.75f).SetEasing(Easings.QuadOut),
                    actionTextTr.AEScale(0f, 0.25f).SetEasing(Easings.QuadIn)
                )
            ),
            AE.Script(() => {
                actionTextGo.SetActive(false);
                scoreText.text = score.ToString();
            }),
            AE.Sequence(
                scoreTextTr.AEScale(1.0f, 0.05f),
                scoreTextTr.AEScale(1.5f, 0.1f),
                AE.Parallel(
                    scoreTextTr.AEScaleX(1.0f, 1.2f).SetEasing(Easings.ElasticOut),
                    AE.Sequence(
                        AE.Delay(0.05f),
                        scoreTextTr.AEScaleY(1.0f, 1.2f).SetEasing(Easings.ElasticOut)
                    )
                )
            )
        );
    }

}
