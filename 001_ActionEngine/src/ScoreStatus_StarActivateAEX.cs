/*
 * Activates a score star. It snaps to zero scale and 90 degrees, plays a particle effect one unit
 * in front in z, then rotates upright. At the same time it overshoots to 1.5 scale with a bounce,
 * then eases back to 1.
 */
using ActionEngine;
using UnityEngine;

public static class ScoreStatus_StarActivateAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform starTr = ctx.GetTransform("$star_tr", null);
		return AE.Sequence(
			starTr.AEScale(0f, 0f),
			starTr.AERotate(new Vector3(0, 0, 90), 0f),
			AE.Script(() => ObjectPoolParticleUtility.PlayParticleSystem("ScoreStarEffect", starTr.position + new Vector3(0f, 0f, -1)) ),
			AE.Parallel(
				starTr.AERotate(new Vector3(0, 0, 0), 0.3f),
				starTr.AEScale(1.5f, 0.45f).SetEasing(Easings.Factory_SoftBounce(5, 1))
			),
			starTr.AEScale(1.0f, 0.25f).SetEasing(Easings.ExpoOut)
		);
	}
}
