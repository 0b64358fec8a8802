/*
 * Hides a loading screen. It resets the pivot to opaque, y 0 and unit scale, then swells it to 1.1
 * with a soft bounce while the canvas group fades out.
 */
using ActionEngine;
using UnityEngine;

public static class SceneLoader_HideAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		Transform pivot = ctx.GetTransform("$pivot", null);
		CanvasGroup canvasGroup = pivot.GetComponent<CanvasGroup>();
		return AE.Sequence(
			AE.Script(() => {
				canvasGroup.alpha = 1f;
				pivot.SetLocalY(0f);
				pivot.localScale = Vector3.one;
			}),
			AE.Parallel(
				pivot.AEScale(1.1f, 0.7f).SetEasing(Easings.Factory_SoftBounce(4f, 3f)),
				canvasGroup.AEFade(0f, 0.6f)
			)
		);
	}
}
