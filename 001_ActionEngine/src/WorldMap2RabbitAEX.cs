/*
 * Loops a rabbit idle forever: random pauses, two hopping turns, and a nodding tilt.
 */
using UnityEngine;
using ActionEngine;

public static class WorldMap2RabbitAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		GameObject selfGameObject = ctx.GetGameObject("$self");

		// The random delays and the nod count are drawn once when the tree is built, and then
		// fixed for every loop. Range(2, 5) gives 2 to 4 nods. The turns +90 and -180 leave a net
		// -90° per cycle, so the rabbit faces a new way each loop. The tilts +15, -10, +10 and -15
		// sum to 0, and each hop rises 0.2 and falls 0.2.
		return AE.Repeat(
			AE.Delay(Random.Range(0.5f, 2f)),
			AE.Parallel(
				selfGameObject.transform.AERotate(Vector3.up * 90f, 0.5f).SetRelative(),
				AE.Sequence(
					selfGameObject.transform.AEMoveY(0.2f, 0.25f).SetRelative().SetEasing(Easings.QuadOut),
					selfGameObject.transform.AEMoveY(-0.2f, 0.25f).SetRelative().SetEasing(Easings.QuadIn)
				)
			),
			AE.Delay(Random.Range(0.5f, 3f)),
			AE.Parallel(
				selfGameObject.transform.AERotate(Vector3.up * -180f, 0.5f).SetRelative(),
				AE.Sequence(
					selfGameObject.transform.AEMoveY(0.2f, 0.25f).SetRelative().SetEasing(Easings.QuadOut),
					selfGameObject.transform.AEMoveY(-0.2f, 0.25f).SetRelative().SetEasing(Easings.QuadIn)
				)
			),
			AE.Delay(Random.Range(0.5f, 3f)),
			AE.Repeat(
				selfGameObject.transform.AERotate(Vector3.right * 15f, 0.15f).SetRelative(),
				selfGameObject.transform.AERotate(Vector3.right * -10f, 0.15f).SetRelative(),
				selfGameObject.transform.AERotate(Vector3.right * 10f, 0.15f).SetRelative(),
				selfGameObject.transform.AERotate(Vector3.right * -15f, 0.15f).SetRelative(),
				AE.Delay(0.2f)
			).SetLoops(Random.Range(2, 5)),
			AE.Delay(Random.Range(0.5f, 3f))
		).SetLoops(-1);
	}
}
