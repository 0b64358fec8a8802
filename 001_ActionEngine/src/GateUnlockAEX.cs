/*
 * Opens a gate. Both the closed and open versions are shown, and the gate shakes while dust and a
 * drum roll start. After 1.3 s the closed part slides 14 units down over 3 s, while the keys move
 * to their open position over 2.5 s. The closed part is then hidden, leaving the open one.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GateUnlockAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var gateTr = ctx.GetTransform("$gate_tr");
        var closedTr = ctx.GetTransform("$closed_tr");
        var openTr = ctx.GetTransform("$open_tr");
        var keysGo = ctx.GetGameObject("$keys_go");
        var keysClosedPos = ctx.GetVector3("$keys_closed_pos");
        var keysOpenPos = ctx.GetVector3("$keys_open_pos");

        var closedGo = closedTr.gameObject;
        var openGo = openTr.gameObject;
        var keysTransformCorrector = keysGo.GetComponent<StaticTransformCorrector>();

        return AE.Sequence(
            AE.Script(() => {
                closedTr.localPosition = Vector3.zero;
                // The keys are placed through the corrector's local position rather than the
                // transform, and the tween below drives that same value.
                keysTransformCorrector.localPos = keysClosedPos;
                closedGo.SetActive(true);
                openGo.SetActive(true);
            }),
            AE.Parallel(
                gateTr.AEShakePosition(0.1f * Vector3.one, 15, 3),
                AE.Sequence(
                    AE.Delay(1.3f),
                    AE.Parallel(
                        closedTr.AELocalMove(new Vector3(0f, -14f, 0f), 3f),
                        AE.Tween(() => keysTransformCorrector.localPos, x => keysTransformCorrector.localPos = x, keysOpenPos, 2.5f)
                    )
                ),
                AE.Script(() => {
                    ObjectPoolParticleUtility.PlayParticleSystem("GateDust", gateTr.position + new Vector3(0f, 2f, 0f));
                    SoundPlayer.Play("DrumRoll");
                })
            ),
            AE.Script(() => {
                // Runs only after the longest branch of the parallel block has ended.
                closedGo.SetActive(false);
            })
        );
    }
}
