using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blinks the tap-to-play text with SetLoops(-1). It fades out over 0.5 seconds, back in over 0.45
/// seconds, then holds 0.35 seconds.
/// </summary>
public static class Splash_TapToPlayAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Graphic tapText = ctx.GetGameObject("$play_text", null).GetComponent<Graphic>();
		return AE.Repeat(
			AE.Sequence(
				tapText.AEFade(0.0f, 0.5f),
				tapText.AEFade(1.0f, 0.45f),
				AE.Delay(0.35f)
			)
		).SetLoops(-1);
	}
}
