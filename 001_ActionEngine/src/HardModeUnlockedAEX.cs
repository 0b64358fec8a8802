/*
 * Builds the hard-mode unlock sequence: after 0.7 seconds it plays fanfare and clapping sounds,
 * then opens a localized welcome message and waits on its OpenAndWait coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public static class HardModeUnlockedAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var action = ActionEngine.AE.Sequence(
			ActionEngine.AE.Delay(0.7f),
			ActionEngine.AE.Script(() => {
				SoundPlayer.Play("Fanfare");
				SoundPlayer.Play("Claps");
			}),
			ActionEngine.AE.WaitCoroutine(() => CreateWelcomePopup().OpenAndWait())
		);

		return action;
	}

	/// <summary>
	/// Returns the popup configured as positive, with localized title and message text. It is not
	/// opened here.
	/// </summary>
	static MessagePopupProp CreateWelcomePopup()
	{
		return Popup<MessagePopup, MessagePopupProp>.Create()
			.AsPositive()
			.SetTitle(Locale.Text("worldmap_scene.hard_mode_unlocked_title"))
			.SetMessage(Locale.Text("worldmap_scene.hard_mode_unlocked_msg"));
	}

}
