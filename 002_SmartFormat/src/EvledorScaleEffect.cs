using UnityEngine;

/// <summary>
/// Short scale pulse: the object grows to punchScale times its size and comes back.
/// </summary>
public class EvledorScaleEffect : MonoBehaviour {
	public enum EffectType { DEFAULT };

	public float punchScale = 1.3f;
	public float duration = 0.3f;

	Vector3 baseScale_;
	bool awaken_ = false;
	float time_ = -1f;



	void Awake() {
		EnsureAwake();
	}

	void EnsureAwake() {
		if (awaken_) return;

		awaken_ = true;
		baseScale_ = transform.localScale;
	}

	/// <summary>
	/// Playing again restarts the pulse from the base size.
	/// </summary>
	public void Play(EffectType effectType) {
		EnsureAwake();
		time_ = 0f;
		transform.localScale = baseScale_;
	}



	void Update() {
		if (time_ < 0f)
			return;

		time_ += Time.deltaTime;
		float t = Mathf.Clamp01(time_ / duration);
		// Up in the first half, back down in the second.
		float k = t < 0.5f ? t * 2f : (1f - t) * 2f;
		transform.localScale = baseScale_ * Mathf.Lerp(1f, punchScale, k);

		if (t >= 1f) {
			time_ = -1f;
			transform.localScale = baseScale_;
		}
	}
}
