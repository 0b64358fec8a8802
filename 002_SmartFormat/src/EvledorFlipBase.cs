using System;
using UnityEngine;

/// <summary>
/// Moves a UI part between its hidden (0) and shown (1) state over flipTime unscaled seconds.
/// ApplyFlip puts the part at a state value; this base moves nothing, derived flips do.
/// </summary>
public class EvledorFlipBase : MonoBehaviour {
	public float flipTime = 0.3f;

	float value_ = 1f;
	float target_ = 1f;
	float delay_ = 0f;
	bool moving_ = false;
	Action onComplete_;



	/// <summary>
	/// Without useTween, or on an inactive object, the part is shown at once. delay is in unscaled
	/// seconds.
	/// </summary>
	public void Show(bool useTween = true, float delay = 0f) {
		StartFlip(1f, useTween, delay, null);
	}

	/// <summary>
	/// onStart runs as the hide starts, onComplete when it has ended (at once without useTween).
	/// </summary>
	public void Hide(bool useTween = true, Action onComplete = null, Action onStart = null) {
		if (onStart != null)
			onStart();

		StartFlip(0f, useTween, 0f, onComplete);
	}

	protected virtual void ApplyFlip(float value) {
	}



	void StartFlip(float target, bool useTween, float delay, Action onComplete) {
		// A flip still running is replaced; its completion callback is dropped.
		target_ = target;
		onComplete_ = onComplete;

		if (!useTween || !isActiveAndEnabled || flipTime <= 0f) {
			moving_ = false;
			value_ = target_;
			ApplyFlip(Ease(value_));
			Complete();
			return;
		}

		delay_ = delay;
		moving_ = true;
	}

	void Update() {
		if (!moving_)
			return;

		float delta = Time.unscaledDeltaTime;
		if (delay_ > 0f) {
			delay_ -= delta;
			return;
		}

		value_ = Mathf.MoveTowards(value_, target_, delta / flipTime);
		ApplyFlip(Ease(value_));

		if (value_ == target_) {
			moving_ = false;
			Complete();
		}
	}

	void Complete() {
		var onComplete = onComplete_;
		onComplete_ = null;
		if (onComplete != null)
			onComplete();
	}

	static float Ease(float t) {
		// Quadratic ease-out: fast at the start, settling at the end.
		return 1f - (1f - t) * (1f - t);
	}
}
