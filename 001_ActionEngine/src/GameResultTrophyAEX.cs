/*
 * Reveals the two challenge trophies. Each trophy starts visible or hidden according to the old
 * flag state. After a one-second wait, only the trophies whose flag is newly set in the new state
 * pop in from zero scale.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GameResultTrophyAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var trophy0Tr = ctx.GetTransform("$trophy_0_tr");
        var trophy1Tr = ctx.GetTransform("$trophy_1_tr");
        var oldValue = (LevelChallengeState)ctx.GetInt("$old_value");
        var newValue = (LevelChallengeState)ctx.GetInt("$new_value");

        var parallel = AE.Parallel();

        // The second trophy waits 0.2 s only when the first trophy also pops. If only the second
        // phase is new, it pops with no extra delay.
        var delay = 0.0f;
        //いきなり isSuccess を判定するのではなく、 old と new を比較する。
        //old が false で new が true なら新規成功とみなす。

        var isFirstPhaseSuccessNew = !FlagUtility.IsSet(oldValue, LevelChallengeState.FIRST_PHASE_SUCCESS) && FlagUtility.IsSet(newValue, LevelChallengeState.FIRST_PHASE_SUCCESS);
        var isSecondPhaseSuccessNew = !FlagUtility.IsSet(oldValue, LevelChallengeState.SECOND_PHASE_SUCCESS) && FlagUtility.IsSet(newValue, LevelChallengeState.SECOND_PHASE_SUCCESS);


        if (isFirstPhaseSuccessNew) {
            parallel.AddAction(CreateTrophyAction(trophy0Tr, delay));
            delay += 0.2f;
        }
        // For example, old = FIRST_PHASE_SUCCESS and new = both flags animates only the second
        // trophy, at 0 s. The first trophy is already shown by the opening script.
        if (isSecondPhaseSuccessNew) {
            parallel.AddAction(CreateTrophyAction(trophy1Tr, delay));
        }

        return AE.Sequence(
            AE.Script(() => {
                trophy0Tr.gameObject.SetActive(FlagUtility.IsSet(oldValue, LevelChallengeState.FIRST_PHASE_SUCCESS));
                trophy1Tr.gameObject.SetActive(FlagUtility.IsSet(oldValue, LevelChallengeState.SECOND_PHASE_SUCCESS));
            }),
            AE.Delay(1.0f), parallel);
    }

    static ActionBase CreateTrophyAction(Transform trophyTr, float delay) {
        return AE.Sequence(
            AE.Delay(delay),
            AE.Script(() => {
                trophyTr.gameObject.SetActive(true);
                trophyTr.localScale = Vector3.zero;
            }),
            trophyTr.AEScale(1, 0.25f)
        );
    }


}
