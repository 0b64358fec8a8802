/*
 * Pulses two sunray images' alpha with SetLoops(-1). The cycles differ, 3.3 seconds and 4.7
 * seconds, so the two rays drift in and out of step.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

public static class Splash_SunrayAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform ray1 = ctx.GetTransform("$ray1", null);
		Transform ray2 = ctx.GetTransform("$ray2", null);

		Image img1 = ray1.GetComponent<Image>();
		Image img2 = ray2.GetComponent<Image>();
		return AE.Parallel(
			AE.Repeat(
				AE.Sequence(
					img1.AEFade(0.25f, 2.3f),
					img1.AEFade(0.13f, 1.0f)
				)
			).SetLoops(-1),
			AE.Repeat(
				AE.Sequence(
					img2.AEFade(0.1f, 1f),
					img2.AEFade(0.3f, 3.7f)
				)
			).SetLoops(-1)
		);
	}
}
