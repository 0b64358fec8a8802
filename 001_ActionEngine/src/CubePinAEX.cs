/*
 * Pops the pin in by snapping its pivot to zero scale, then springing it to 1.8 over one second
 * with a soft bounce.
 */
using ActionEngine;
using UnityEngine;

public static class CubePinAEX
{
    public static ActionBase Create(IAEScriptContext ctx)
    {
        var pinPivot = ctx.GetTransform("$pin_pivot_tr");

        return AE.Sequence(
            pinPivot.AEScale(0f, 0f),
            pinPivot.AEScale(1.8f, 1f).SetEasing(Easings.Factory_SoftBounce(5f,1f))
            );
    }
}
