/*
 * Loops forever as a drag hint: the finger jumps to Vector3.right * 2, pauses, shows its pressed
 * image, and slides to the mirrored point over one second. It then shows its released image and
 * rests, for 1.8 s per cycle.
 */
using ActionEngine;
using UnityEngine;

public static class DragFingerAEX
{
    public static ActionBase Create(IAEScriptContext ctx)
    {
        var self = ctx.GetGameObject("$self");
        var down = ctx.GetGameObject("$down");
        var up = ctx.GetGameObject("$up");

        return AE.Repeat(
            self.transform.AEMove(Vector3.right * 2f, 0f),
            AE.Delay(0.3f),
            AE.Script(() =>
            {
                down.SetActive(true);
                up.SetActive(false);
            }),
            self.transform.AEMove(Vector3.right * -2f, 1),
            AE.Script(() =>
            {
                down.SetActive(false);
                up.SetActive(true);
            }),
            AE.Delay(0.5f)
            ).SetLoops(-1);
    }
}
