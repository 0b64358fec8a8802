using UnityEngine;

/// <summary>
/// Class that contains a set of useful custom easings for your tweens.
/// </summary>

public static class CustomEase {
	
	/// <summary>
	/// Bounce shape constants; derived values below are computed once from these at type load.
	/// </summary>
	private static float bounces = 4.0f;
	private static float stiffness = 3.0f;

	private static float alpha = stiffness / 100.0f;
	private static float threshold = (0.5f / 100.0f) / Mathf.Pow (10, stiffness);	
	/// <summary>
	/// Step count at which the decay exp(-alpha*t) falls to threshold, 5e-6; with alpha 0.03 this
	/// is floor(12.2/0.03) = 406.
	/// </summary>
	private static float limit = Mathf.Floor (Mathf.Log (threshold) / -alpha);
	/// <summary>
	/// Sets the cosine so 4.5 half-turns of oscillation fit in limit, ending on a zero crossing.
	/// </summary>
	private static float omega = (bounces + 0.5f) * Mathf.PI / limit;

	public static float Bounce(float time, float duration, float overshootOrAmplitude, float period) {
		float ratio = Mathf.Clamp01 (time / duration);
		float t = ratio * limit;
		// Damped cosine that starts at 0 and settles near 1; overshoot and period are ignored.
		return 1.0f - Mathf.Pow (2.718f, -alpha * t) * Mathf.Cos (omega * t);
	}
	
}
