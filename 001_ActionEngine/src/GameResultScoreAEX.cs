/*
 * Counts the score text up from 0 to the final score with a tween, and rewrites the text only when
 * the whole-number part changes.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GameResultScoreAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var scoreTextGo = ctx.GetGameObject("$score_text_go");
        var scoreText = scoreTextGo.GetComponent<Text>();
        var score = ctx.GetInt("$score");
        var duration = ComputeScoreActionDuration(score);
        float curScore = 0.0f;
        scoreText.text = "0";
        return AE.Tween(() => curScore, x => {
            var wholeCurScore = (int)curScore;
            var wholeX = (int)x;
            if (wholeX != wholeCurScore) {
                scoreText.text = wholeX.ToString();
            }
            curScore = x;
        }, score, duration);
    }

    // 点数に応じて数字の漸化式の演出時間を変える
    static float ComputeScoreActionDuration(int score) {
        // The score divided by 100, held between 0.5 and 1.0 seconds: 30 gives 0.5, 75 gives 0.75
        // and 250 gives 1.0.
        return Mathf.Clamp(score / 100.0f, 0.5f, 1.0f);
    }

}
