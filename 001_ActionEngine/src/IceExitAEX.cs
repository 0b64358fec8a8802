/*
 * Shrinks the ice view to scale 0.7 in 0.07 seconds, then spawns a pooled broken-ice particle and
 * plays two ice sounds.
 */
using UnityEngine;

public static class IceExitAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var view = ctx.GetTransform("$view", null);

		var action = ActionEngine.AE.Sequence(
			view.AEScale(0.7f, 0.07f).SetEasing(ActionEngine.Easings.QuadInOut),
			ActionEngine.AE.Script(() => {
				// view.position is read when this script runs, after the shrink has finished.
				ObjectPoolParticleUtility.PlayParticleSystem("BrokenIce", view.position, null);
				SoundPlayer.Play("IceEnd");
				SoundPlayer.Play("IceCrash");
			})
		);

		return action;
	}

}
