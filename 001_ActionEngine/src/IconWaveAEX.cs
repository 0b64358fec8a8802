/*
 * Pulses an icon: it resets the scale to 1, grows it to 1.2, and then springs each axis back with
 * elastic easing.
 */
using UnityEngine;

public static class IconWaveAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var ccTr = ctx.GetTransform("$icon_tr", null);

		var baseScale = 1.0f;
		var upScaleVal = 1.2f;
		// The axis calls pass baseScale as the target and upScaleVal in the duration slot, as
		// AEScale does above. Each axis therefore eases back to 1 over 1.2 seconds, with Y
		// starting 0.05 seconds after X and Z.
		var action = ActionEngine.AE.Sequence(
			ccTr.AEScale(baseScale, 0.05f),
			ccTr.AEScale(upScaleVal, 0.1f),

			ActionEngine.AE.Parallel(
				ccTr.AEScaleX(baseScale, upScaleVal).SetEasing(ActionEngine.Easings.ElasticOut),
				ccTr.AEScaleZ(baseScale, upScaleVal).SetEasing(ActionEngine.Easings.ElasticOut),
				ActionEngine.AE.Sequence(
					ActionEngine.AE.Delay(0.05f),
					ccTr.AEScaleY(baseScale, upScaleVal).SetEasing(ActionEngine.Easings.ElasticOut)
				)
			)
		);

		return action;
	}

}
