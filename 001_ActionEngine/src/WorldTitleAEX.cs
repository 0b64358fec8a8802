/*
 * Animates a UI title in and out using text and a hold time read from the context once.
 */
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

public static class WorldTitleAEX
{
	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		GameObject titleGo = ctx.GetGameObject("$title");
		Text titleText = titleGo.GetComponent<Text>();
		Transform tr = titleGo.transform;
		string titleStr = ctx.GetString("$title_str");
		float duration = ctx.GetFloat("$duration");

		// The first three steps have zero duration and reset the title each run: local offset
		// (0,-50,0), scale 0.95 and alpha 0. The text is set before the object is activated, so
		// the old text never shows. The title then rises to local zero while fading in, stays for
		// "$duration" seconds, shrinks to 0.5 while fading out, and is deactivated.
		return AE.Sequence(
			tr.AELocalMove(new Vector3(0f, -50f, 0f), 0f),
			tr.AEScale(0.95f, 0f),
			titleText.AEFade(0f, 0f),
			AE.Delay(0.1f),
			AE.Script(() => titleText.text = titleStr),
			AE.Script(() => titleGo.SetActive(true)),
			AE.Parallel(
				titleText.AEFade(1f, 0.5f),
				tr.AEScale(1f, 0.25f),
				tr.AELocalMove(new Vector3(0f, 0f, 0f), 0.35f).SetEasing(Easings.QuadOut)
			),
			AE.Delay(duration),
			AE.Parallel(
				tr.AEScale(0.5f, 0.45f).SetEasing(Easings.BackIn),
				titleText.AEFade(0f, 0.25f)
			),
			AE.Script(() => titleGo.SetActive(false))
		);
	}
}
