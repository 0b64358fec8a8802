/*
 * Returns a fade of the title object's Text to alpha 0 over 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ワールドタイトルを非表示にするアニメーション
/// </summary>
public static class HideWorldTitleAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var title = ctx.GetGameObject("$title", null);
		var titleText = title.GetComponent<Text>();

		return titleText.AEFade(0, 0.1f);
	}

}
