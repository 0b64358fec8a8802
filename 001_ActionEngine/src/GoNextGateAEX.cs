/*
 * Builds an action that scrolls the world map to a target level's gate while, in parallel, it
 * either flies the player pin to that gate and then refreshes the gate's display, or only
 * refreshes the display. The pin, the level and the pin flag are read from the script context.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GoNextGateAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var playerPin = ctx.GetGameObject("$player_pin", null).GetComponent<PlayerPin>();
		var targetLevel = ctx.GetInt("$target_level", 0);
		var showPin = ctx.GetBool("$show_pin", false);

		Transform playerPinTr = playerPin.transform;
		// The gate is looked up when the action is built, so the scroll and the pin move both use
		// its position from that moment.
		GateObject2 gateObj = World3DScene.Instance.GetGateObject(targetLevel);
		Vector3 targetPos = gateObj.transform.position;

		ActionEngine.ActionBase action = null;
		// With the pin shown, the pin goes to a point 1.5 above and 2.5 behind the gate over one
		// second, and the overlay is restored after the display refresh.
		if (showPin) {
			action = ActionEngine.AE.Sequence(
				ActionEngine.AE.Script(() => {
					playerPin.MakeOverlay();
				}),

				playerPinTr.AEMove(targetPos + new Vector3(0, 1.5f, -2.5f), 1f),
				ActionEngine.AE.Script(() => {
					gateObj.UpdateDisplay();
				}),
				ActionEngine.AE.Script(() => {
					playerPin.RestoreOverlay();
				}),
				ActionEngine.AE.Delay(0.25f)
			);

		} else {
			action = ActionEngine.AE.Sequence(
				ActionEngine.AE.Script(() => {
					gateObj.UpdateDisplay();
				})
			);
		}

		var scroller = World3DScene.Instance.Scroller;

		// The scroll coroutine and the chosen sequence run side by side.
		return ActionEngine.AE.Parallel(
			ActionEngine.AE.WaitCoroutine(() => scroller.ScrollCenterTo(targetPos)),
			action
		);
	}

	/// <summary>
	/// Opens a gate popup filled with the data and state of that level's gate.
	/// </summary>
	static void OpenGatePopup(int gateLevel)
	{
		var gateObj = World3DScene.Instance.GetGateObject(gateLevel);

		var popup = Popup<GatePopup, GatePopupProp>.Create()
			.SetData(gateObj.Data)
			.SetState(gateObj.State);
		popup.Open();
	}

}
