/*
 * Loops an idle animation on the "$self" object forever: it waits, turns with a hop, wobbles side
 * to side, then turns back with another hop. Each hop rises 1 and falls 1 over 0.25 s each,
 * matching the 0.5 s turns.
 */
using UnityEngine;
using ActionEngine;

public static class WorldGingerBreadAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		GameObject selfGameObject = ctx.GetGameObject("$self");

		// Both Random.Range values are evaluated once while the tree is built, so every cycle
		// reuses the same delay. Integer Random.Range excludes its maximum, so Range(1, 2) yields
		// 1 and the wobble pair runs once. The ±40 relative wobbles net zero. The outer turns are
		// absolute, setting (0,180,20) and then (0,180,0).
		return AE.Repeat(
			AE.Delay(Random.Range(2f, 7f)),
			AE.Parallel(
				selfGameObject.transform.AERotate(new Vector3(0f, 180f, 20f), 0.5f),
				AE.Sequence(
					selfGameObject.transform.AEMoveY(1f, 0.25f).SetRelative(),
					selfGameObject.transform.AEMoveY(-1f, 0.25f).SetRelative()
				)
			),
			AE.Repeat(
				AE.Parallel(
					selfGameObject.transform.AERotate(new Vector3(0f, 0f, -40f), 0.5f).SetRelative(),
					AE.Sequence(
						selfGameObject.transform.AEMoveY(1f, 0.25f).SetRelative(),
						selfGameObject.transform.AEMoveY(-1f, 0.25f).SetRelative()
					)
				),
				AE.Parallel(
					selfGameObject.transform.AERotate(new Vector3(0f, 0f, 40f), 0.5f).SetRelative(),
					AE.Sequence(
						selfGameObject.transform.AEMoveY(1f, 0.25f).SetRelative(),
						selfGameObject.transform.AEMoveY(-1f, 0.25f).SetRelative()
					)
				)
			).SetLoops(Random.Range(1, 2)),
			AE.Parallel(
				selfGameObject.transform.AERotate(new Vector3(0f, 180f, 0f), 0.5f),
				AE.Sequence(
					selfGameObject.transform.AEMoveY(1f, 0.25f).SetRelative(),
					selfGameObject.transform.AEMoveY(-1f, 0.25f).SetRelative()
				)
			)
		).SetLoops(-1);
	}
}
