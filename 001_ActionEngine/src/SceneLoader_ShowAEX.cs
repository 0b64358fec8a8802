/*
 * Shows a loading screen. The pivot starts transparent at 1.1 scale, then settles to unit scale
 * over one second while fading in within 0.25 seconds.
 */
using ActionEngine;
using UnityEngine;

public static class SceneLoader_ShowAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform pivot = ctx.GetTransform("$pivot", null);
		var canvasGroup = pivot.GetComponent<CanvasGroup>();
		return AE.Sequence(
			AE.Script(() => {
				canvasGroup.alpha = 0f;
				pivot.localScale = Vector3.one * 1.1f;
			}),
			AE.Parallel(
				pivot.AEScale(1f, 1f).SetEasing(Easings.Factory_SoftBounce(4f, 3f)),
				canvasGroup.AEFade(1f, 0.25f)
			)
		);
	}
}
