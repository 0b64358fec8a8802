/*
 * Animates overtaking a friend's rank. The friend's marker sits centered and shows the friend's
 * rank, while the player's marker starts large, tilted and far up-left. The player's marker swings
 * into the center using a back-style ease. Partway through, at 0.31 s, the label switches to the
 * player's rank, sounds play, and the friend's marker spins off up-right while growing.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

public static class FriendBeatenAEX
{
    public static ActionBase Create(IAEScriptContext ctx)
    {
        var friendTr = ctx.GetTransform("$friend_tr");
        var meTr = ctx.GetTransform("$me_tr");
        var rankGo = ctx.GetGameObject("$rank_go");
        var rankSuffixGo = ctx.GetGameObject("$rank_suffix_go");
        var friendRank = ctx.GetInt("$friend_rank");
        var meRank = ctx.GetInt("$me_rank");

        var rankText = rankGo.GetComponent<Text>();
        var rankSuffixText = rankSuffixGo.GetComponent<Text>();

        // The label starts on the friend's rank and is only replaced by the player's rank once the
        // player's marker has nearly arrived.
        SetRank(rankText, rankSuffixText, friendRank);

        // 가운데에서 시작
        friendTr.localPosition = Vector3.zero;
        friendTr.localEulerAngles = Vector3.zero;
        friendTr.localScale = Vector3.one * 2.7f;

        meTr.localPosition = new Vector3(-1600, 650);
        meTr.localEulerAngles = new Vector3(0, 0, 70);
        meTr.localScale = Vector3.one * 4f;

        return AE.Sequence(
            AE.Parallel(
                meTr.AEScale(2.7f, 0.5f),
                meTr.AERotate(new Vector3(0, 0, 0), 0.52f).SetEasing(p => CustomEase(0.5f, p, 0, 1, 1)),
                meTr.AELocalMoveX(0, 0.5f).SetEasing(p => CustomEase(0.5f, p, 0, 1, 1)),
                meTr.AELocalMoveY(0, 0.5f).SetEasing(p => CustomEase(0.25f, p, 0, 1, 1)),
                AE.Sequence(
                    AE.Delay(0.31f),
                    AE.Script(() =>
                        {
                            SetRank(rankText, rankSuffixText, meRank);
                            SoundPlayer.Play("Cymbal", -1, 1.0f);
                            SoundPlayer.Play("Trumpet", -1, 1.0f);
                            SoundPlayer.Play("Slip", -1, 1.0f);
                            SoundPlayer.Play("Claps", -1, 1.0f);
                        }),
                    AE.Parallel(
                        friendTr.AELocalMove(new Vector3(1500, 550), 0.7f).SetEasing(Easings.QuadOut),
                        friendTr.AERotate(new Vector3(0, 0, -720), 0.6f).SetRelative(true).SetEasing(Easings.QuadOut),
                        friendTr.AEScale(6, 1)
                        )
                    )
                )
            );
    }

    static void SetRank(Text rankText, Text suffixText, int rank)
    {
        rankText.text = rank.ToString();
        suffixText.text = StringUtil.GetOrdinalSuffix(rank);
    }

    /// <summary>
    /// A back-style in-out curve over d = 1: it gives 0 at t = 0, 0.5 at t = 0.5 and 1 at t = 1. It
    /// dips below 0 early and rises above 1 late, by an amount set by s, which is scaled by 1.525
    /// internally. For example, with s = 0.5 and t = 0.25, it works out as 0.5·0.25·(1.7625·0.5 −
    /// 0.7625) ≈ 0.015. The Y move passes s = 0.25, so it overshoots less than X.
    /// </summary>
    static float CustomEase(float s, float t, float b, float c, float d)
    {
        if ((t = t / (d / 2)) < 1)
        {
            return c / 2 * ((t) * t * (((s *= (1.525f)) + 1) * t - s)) + b;
        }

        return c / 2 * ((t -= 2) * t * (((s *= (1.525f)) + 1) * t + s) + 2) + b;
    }
}
