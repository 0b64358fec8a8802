/*
 * Plays the world intro. After a 0.7 s delay the world title is hidden, the welcome popup is shown
 * until it closes, and then the title is made visible again and shown.
 */
using UnityEngine;
using ActionEngine;

public static class WorldIntroAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		WorldTitleController worldTitle = ctx.GetGameObject("$world_title").GetComponent<WorldTitleController>();

		return AE.Sequence(
			AE.Delay(0.7f),
			AE.Script(() => worldTitle.SetVisible(false)),
			AE.WaitCoroutine(() => CreateWelcomePopup().OpenAndWait()),
			AE.Script(() =>
			{
				worldTitle.SetVisible(true);
				worldTitle.ShowWorldTitle(1);
			})
		);
	}

	/// <summary>
	/// Uses fixed locale keys, so it builds the same popup on every call.
	/// </summary>
	private static MessagePopupProp CreateWelcomePopup()
	{
		var popup = Popup<MessagePopup, MessagePopupProp>.Create() as MessagePopupProp;
		popup.AsPositive()
			.SetTitle(Locale.Text("worldmap_scene.welcome_title"))
			.SetMessage(Locale.Text("worldmap_scene.welcome_msg"));

		return popup;
	}
}
