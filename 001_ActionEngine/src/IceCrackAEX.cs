/*
 * Plays a melting sound, shakes the view transform for 0.2 seconds, then moves it back to its
 * local origin.
 */
using UnityEngine;

public static class IceCrackAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var view = ctx.GetTransform("$view", null);

		// The final 0.1-second move to Vector3.zero removes any offset the shake left behind.
		var action = ActionEngine.AE.Sequence(
			ActionEngine.AE.Script(() => {
				SoundPlayer.Play("IceMelting");
			}),
			view.AEShakePosition(Vector3.one * 0.1f, 50, 0.2f),
			view.AELocalMove(Vector3.zero, 0.1f)
		);

		return action;
	}

}
