/*
 * Builds the set-complete reveal. The board's width grows from 0 back to its design width while
 * confetti plays. The first count mascots each pop from zero to their current scale, spinning
 * their first child twice around y, with each mascot starting 0.45 seconds after the previous one.
 */
using ActionEngine;
using UnityEngine;

public static class SetCompleteAppearAEX {

	public static ActionBase Create(IAEScriptContext ctx) {
		Transform[] mascots = new Transform[5] {
			ctx.GetTransform("$mascot_0", null),
			ctx.GetTransform("$mascot_1", null),
			ctx.GetTransform("$mascot_2", null),
			ctx.GetTransform("$mascot_3", null),
			ctx.GetTransform("$mascot_4", null),
		};
		int count = ctx.GetInt("$count", 0);
		var board = ctx.GetTransform("$board", null).GetComponent<RectTransform>();

		// Read at build time, before the script zeroes the width, so the tween knows where to
		// return.
		float boardDestSizeX = board.sizeDelta.x;
		float delay = 0.35f;

		var action = AE.Parallel(
			AE.Sequence(
				AE.Script(() => board.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0)),
				AE.Delay(delay),
				board.AESizeDeltaX(boardDestSizeX, 2.5f).SetEasing(Easings.ExpoOut)
			),
			AE.Script(() => ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition))
		);

		for (int i = 0; i < count; i++) {
			Transform mascot = mascots[i];
			int index = i;

			// Captured before the script zeroes it. It is presumably set by a layout step such as
			// SetCompleteLayoutAEX, which must run before this action is built.
			var finalScale = mascot.localScale;
			var seq = AE.Sequence();
			seq.AddAction(AE.Script(() => {
				mascot.localScale = Vector3.zero;
				SoundPlayer.Play("Fanfare");
				SoundPlayer.Play("Claps");
			}));
			seq.AddAction(AE.Delay(delay));
			// Staggers mascots: mascot 2 starts at 0.35 + 0.9 = 1.25 seconds.
			seq.AddAction(AE.Delay(index * 0.45f));

			seq.AddAction(
				AE.Parallel(
					mascot.GetChild(0).AELocalRotate(new Vector3(0, 360 * 2, 0), 1.5f).SetEasing(Easings.QuadOut).SetRelative(),
					mascot.AEScale(finalScale, 1.0f).SetEasing(Easings.ExpoOut).SetOnUpdateValue(() => mascot.SendMessageUpwards("OnDidApplyAnimationProperties", SendMessageOptions.DontRequireReceiver))
				)
			);

			action.AddAction(seq);
		}

		return action;
	}
}
