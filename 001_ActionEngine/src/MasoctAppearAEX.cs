/*
 * Builds the mascot reveal. It hides the new mark and the name, resets the mascot's rotation and
 * height, then spins it while a jump sequence runs. A new mascot bounces higher, grows to scale 5
 * and settles at 3.5, and lands with extra sounds, a white flash, confetti, the new mark and its
 * name. A known mascot makes smaller hops and shows only its name.
 */
using UnityEngine;
using UnityEngine.UI;

public static class MasoctAppearAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		bool isNew = ctx.GetBool("$is_new", false);
		GameObject mascot = ctx.GetGameObject("$mascot", null);
		Transform mascotTr = mascot.transform;
		GameObject mascotNameObj = ctx.GetGameObject("$mascot_name", null);
		Transform mascotNameTr = mascotNameObj.transform;
		GameObject newMark = ctx.GetGameObject("$new_mark", null);

		ActionEngine.ActionBase jumpAction = null;
		// New mascot timing: 0.5 drop, 0.3 up, 0.3 down, 0.3 rise with scale 5, 0.4 hold and 0.2
		// fall gives 0.5+0.3+0.3+0.3+0.4+0.2 = 2.0 seconds. This matches the two-second spin.
		if (isNew) {
			// After the last landing, four sounds fire in the same frame and the white board fades
			// in. 0.05 seconds later the name snaps to y 480 and is shown with the new mark,
			// confetti plays at the top canvas position, and the board fades out.
			jumpAction = ActionEngine.AE.Sequence(
				mascotTr.AELocalMoveY(-240, 0.5f).SetEasing(ActionEngine.Easings.QuadIn),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				mascotTr.AELocalMoveY(-120, 0.3f).SetEasing(ActionEngine.Easings.QuadOut),
				mascotTr.AELocalMoveY(-240, 0.3f).SetEasing(ActionEngine.Easings.QuadIn),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				ActionEngine.AE.Parallel(
					mascotTr.AELocalMoveY(0, 0.3f).SetEasing(ActionEngine.Easings.QuadOut),
					mascotTr.AEScale(5, 0.3f)
				),
				ActionEngine.AE.Delay(0.4f),
				ActionEngine.AE.Parallel(
					mascotTr.AELocalMoveY(-240, 0.2f).SetEasing(ActionEngine.Easings.QuadIn),
					mascotTr.AEScale(3.5f, 0.2f).SetEasing(ActionEngine.Easings.QuadIn)
				),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("SoftBoom"); }),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Trumpet"); }),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Claps"); }),
				ActionEngine.AE.Script(() => { WhiteBoard.instance.FadeIn(0.05f, 1); }),
				ActionEngine.AE.Delay(0.05f),
				mascotNameTr.AELocalMoveY(480, 0f),
				ActionEngine.AE.Script(() => { newMark.SetActive(true); mascotNameObj.SetActive(true);}),
				ActionEngine.AE.Script(() => { ObjectPoolParticleUtility.PlayParticleSystem("ColorPaperEffect2", TopCanvas.instance.PaperEffectPosition, null); }),
				ActionEngine.AE.Script(() => { WhiteBoard.instance.FadeOut(0.1f, 0); })
			);
		} else {
			// Known mascot: hops from -210 to -90 and then to -150, with a Tok on each landing,
			// for 1.7 seconds in total. The claps then play, the name is shown, and it snaps to y
			// 430.
			jumpAction = ActionEngine.AE.Sequence(
				mascotTr.AELocalMoveY(-210, 0.5f).SetEasing(ActionEngine.Easings.QuadIn),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				mascotTr.AELocalMoveY(-90, 0.3f).SetEasing(ActionEngine.Easings.QuadOut),
				mascotTr.AELocalMoveY(-210, 0.3f).SetEasing(ActionEngine.Easings.QuadIn),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				mascotTr.AELocalMoveY(-150, 0.3f).SetEasing(ActionEngine.Easings.QuadOut),
				mascotTr.AELocalMoveY(-210, 0.3f).SetEasing(ActionEngine.Easings.QuadIn),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Tok"); }),
				ActionEngine.AE.Script(() => { SoundPlayer.Play("Claps"); }),
				ActionEngine.AE.Script(() => { mascotNameObj.SetActive(true); }),
				mascotNameTr.AELocalMoveY(430, 0)
			);
		}

		// The zero-duration rotate and move reset the pose, so every run starts at rotation zero
		// and height zero. The spin is relative and adds 720 degrees on Y over two seconds. The
		// mark and the name stay hidden until the jump sequence reveals them.
		return ActionEngine.AE.Sequence(
			ActionEngine.AE.Script(() => { newMark.SetActive(false); }),
			ActionEngine.AE.Script(() => { mascotNameObj.SetActive(false); }),
			mascotTr.AELocalRotate(Vector3.zero, 0),
			mascotTr.AELocalMoveY(0, 0),
			ActionEngine.AE.Parallel(
				mascotTr.AELocalRotate(new Vector3(0, 720), 2f).SetRelative(true),
				jumpAction
			)
		);

	}

}
