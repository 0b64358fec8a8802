/*
 * Shows or hides a CanvasGroup by setting its alpha to 1 or 0, either at once or as a DOTween fade
 * over fadeTime, after killing any running fade. EnsureAwake lets this work even before Awake has
 * run.
 */
using UnityEngine;
using DG.Tweening;


[RequireComponent(typeof(CanvasGroup))]
public class EvledorGroupFader : MonoBehaviour {
	CanvasGroup canvasGroup_;
	bool awaken_ = false;

	public float fadeTime = 0.5f;

    Tween tween_;

	void Awake() {
		EnsureAwake();
	}
	void EnsureAwake() {
		if(awaken_) return;

		awaken_ = true;
		canvasGroup_ = GetComponent<CanvasGroup>();
	}

	public void SetVisibility(bool visible, bool useTween = true) {
		EnsureAwake();

        tween_.KillIfExists();
        var to = visible ? 1 : 0;
		if(useTween) {
			tween_ = canvasGroup_.DOFade(to, fadeTime)
                .OnKill(() => tween_ = null);
		}
		else {
			canvasGroup_.alpha = to;
		}
	}
}
