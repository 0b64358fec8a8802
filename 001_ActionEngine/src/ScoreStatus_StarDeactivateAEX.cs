/*
 * Hides a score star with a brief swell to 1.1 before shrinking it to zero.
 */
using ActionEngine;
using UnityEngine;

public static class ScoreStatus_StarDeactivateAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform starTr = ctx.GetTransform("$star_tr", null);
		return AE.Sequence(
			starTr.AEScale(1.1f, 0.25f),
			starTr.AEScale(0f, 0.25f)
		);
	}
}
