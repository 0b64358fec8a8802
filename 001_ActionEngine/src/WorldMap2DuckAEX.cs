/*
 * Loops a duck forever, bobbing while it swims out along Z, turns around, swims back and turns
 * again.
 */
using UnityEngine;
using ActionEngine;

public static class WorldMap2DuckAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		GameObject selfGameObject = ctx.GetGameObject("$self");

		// Each bob pass takes 0.4 + 0.1 + 0.4 + 0.1 = 1 s, and 7 loops give 7 s. The swim also
		// takes 2 + 1 + 0.5 + 2 + 1 + 0.5 = 7 s, so both branches end together. The Z moves (+1.6
		// and -1.6) and the two 180° turns net zero, so each loop restarts from the same pose.
		return AE.Repeat(
			AE.Parallel(
				AE.Repeat(
					selfGameObject.transform.AEMoveY(-0.1f, 0.4f).SetRelative().SetEasing(Easings.Linear),
					AE.Delay(0.1f),
					selfGameObject.transform.AEMoveY(0.1f, 0.4f).SetRelative().SetEasing(Easings.Linear),
					AE.Delay(0.1f)
				).SetLoops(7),
				AE.Sequence(
					selfGameObject.transform.AEMoveZ(1.6f, 2f).SetRelative().SetEasing(Easings.QuadInOut),
					AE.Delay(1f),
					selfGameObject.transform.AERotate(Vector3.up * 180f, 0.5f).SetRelative(),
					selfGameObject.transform.AEMoveZ(-1.6f, 2f).SetRelative().SetEasing(Easings.QuadInOut),
					AE.Delay(1f),
					selfGameObject.transform.AERotate(Vector3.up * 180f, 0.5f).SetRelative()
				)
			)
		).SetLoops(-1);
	}
}
