/*
 * Drives one float value across a set of materials. Each assignment to Value passes the value and
 * the cached shader property ID to the setter for every material. Fade tweens Value with DOTween.
 */
using System;
using DG.Tweening;
using UnityEngine;

public sealed class MaterialTweener
{
	private Material[] mats_;
	private Action<Material, float, int> setter_;
	private int propIdValue_;
	private float value_;

	private Tween fadeTween_;

	public MaterialTweener(Material[] materials, Action<Material, float, int> setter, float initialValue, string propId = null)
	{
		mats_ = materials;
		setter_ = setter;
		// With no propId the ID stays 0, and the setter receives 0.
		if (propId != null) {
			propIdValue_ = Shader.PropertyToID(propId);
		}

		Value = initialValue;
	}

	public int PropIdValue => propIdValue_;

	public float Value
	{
		get => value_;

		set
		{
			value_ = value;

			for (int i = 0; i < mats_.Length; i++) {
				setter_(mats_[i], value, propIdValue_);
			}
		}
	}

	public void Fade(float value, float duration)
	{
		// Killing the previous fade first leaves only one tween writing Value. OnKill clears the
		// field once the tween ends.
		TweenEx.KillIfExists(fadeTween_);
		fadeTween_ = DOTween
			.To(() => Value, x => Value = x, value, duration)
			.OnKill(() => fadeTween_ = null);
	}
}
