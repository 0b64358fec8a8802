/*
 * Holds a scroll position along the object's world Z axis, measured from the Z it had in Awake,
 * and owns at most one animation coroutine at a time. Positions beyond the min/max range are kept
 * as set but drawn compressed logarithmically, which gives a rubber-band overshoot.
 */
using UnityEngine;
using System.Collections;

// カメラの移動に合わせてZ座標を変更するスクリプト
public sealed class CameraScroller : MonoBehaviour
{
	[SerializeField]	float minPos = 0f;
	[SerializeField]	float maxPos = 500f;

	float currentPos_ = 0f;
	float basePos_ = 0f;

	Coroutine animationCoroutine_ = null;

	public float Position {
		get {
			return currentPos_;
		}
		set {
			SetPosition(value);
		}
	}

	public float MinPosition {
		get {
			return minPos;
		}
	}

	public float MaxPosition {
		get {
			return maxPos;
		}
		set {
			maxPos = value;
		}
	}

	void Awake()
	{
		basePos_ = transform.position.z;
	}

	void OnDestroy()
	{
		StopAnimation();
	}

	void SetPosition(float position)
	{
		// The stored value stays uncompressed, so Position reads back exactly what was set even
		// beyond the range.
		currentPos_ = position;
		ApplyTransform();
	}

	public float ToScrollPosition(Vector3 worldPosition)
	{
		return worldPosition.z - basePos_;
	}

	void ApplyTransform()
	{
		float pos = currentPos_;
		if (pos > maxPos) {
			// Overshoot uses a base-1.7 log: a position 10 past maxPos is drawn about 4.52 units
			// past it, since log1.7(11) is about 4.52.
			pos = maxPos + Mathf.Log(1f + (pos - maxPos), 1.7f);
		} else if (pos < minPos) {
			pos = minPos - Mathf.Log(1f + (minPos - pos), 1.7f);
		}

		var p = transform.position;
		p.z = basePos_ + pos;
		transform.position = p;
	}


	public Coroutine StartAnimation(IEnumerator coroutine)
	{
		// Stopping first keeps only one animation running.
		StopAnimation();
		animationCoroutine_ = StartCoroutine(coroutine);
		return animationCoroutine_;
	}

	public void StopAnimation()
	{
		if (animationCoroutine_ != null) {
			StopCoroutine(animationCoroutine_);
			animationCoroutine_ = null;
		}
	}

}
