/*
 * Pops a side cube level object from zero to full scale with a soft bounce after a 0.02 second
 * pause, spawning an icon effect as the pop starts.
 */
using ActionEngine;
using UnityEngine;

public static class SideCubeLevelAppearAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform objTr = ctx.GetTransform("$obj_tr", null);

		return AE.Sequence(
			objTr.AEScale(0, 0),
			AE.Delay(0.02f),
			AE.Parallel(
				objTr.AEScale(1, 1).SetEasing(Easings.Factory_SoftBounce(4f, 1f)),
				AE.Script(() => {
					// Effect sits 0.25 above the object and 10 units further along negative z.
					Vector3 effectPos = objTr.position + new Vector3(0.0f, 0.25f, -10.0f);
					ObjectPoolParticleUtility.PlayParticleSystem("SideIconEffect", effectPos, Quaternion.identity);
				})
			)
		);
	}
}
