/*
 * Builds an action that centers the world scroller on a target level's object while, in parallel,
 * the level plays its activation. When the pin is shown, the player pin also flies to the level
 * and joins that level's pin stack.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GoNextLevelAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var playerPin = ctx.GetGameObject("$player_pin", null).GetComponent<PlayerPin>();
		var targetLevel = ctx.GetInt("$target_level", 0);
		var showPin = ctx.GetBool("$show_pin", false);

		Transform playerPinTr = playerPin.transform;
		LevelObject2 levelObj = World3DScene.Instance.GetLevelObject(targetLevel);

		// If the level object is missing, this returns null instead of an action, so the caller
		// gets no action to run.
		if (levelObj == null) {
			return null;
		}

		Vector3 targetPos = levelObj.transform.position;

		WorldScroller scroller = World3DScene.Instance.Scroller;

		ActionEngine.ActionBase action = null;
		// The pin moves to a point 2.3 right of and 1.0 behind the level over 1.5 seconds, and the
		// activation then gets one second. The pin is inserted at stack index 0 and the stack is
		// laid out again before the overlay is restored.
		if (showPin) {
			action = ActionEngine.AE.Sequence(
				ActionEngine.AE.Script(() => {
					playerPin.MakeOverlay();
				}),

				playerPinTr.AEMove(targetPos + new Vector3(2.3f, 0f, -1.0f), 1.5f),

				ActionEngine.AE.Script(() => {
					levelObj.PlayActivateAction();
				}),
				ActionEngine.AE.Delay(1f),

				ActionEngine.AE.Script(() => {
					levelObj.InsertToPinStack(playerPinTr, 0);
					levelObj.RelayoutPinStack(true);
				}),
				ActionEngine.AE.Delay(0.5f),

				ActionEngine.AE.Script(() => {
					playerPin.RestoreOverlay();
				})
			);
		} else {
			action = ActionEngine.AE.Sequence(
				ActionEngine.AE.Script(() => {
					levelObj.PlayActivateAction();
				}),
				ActionEngine.AE.Delay(1f)
			);
		}

		// The scroll coroutine runs alongside whichever sequence was chosen.
		return ActionEngine.AE.Parallel(
			ActionEngine.AE.WaitCoroutine(() => scroller.ScrollCenterTo(targetPos)),
			action
		);
	}

}
