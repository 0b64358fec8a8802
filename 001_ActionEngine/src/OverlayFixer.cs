/*
 * Each frame, slides the object along the view camera's forward axis so it sits overlayDistance in
 * front of the camera. Disabling restores the original local position.
 */
using UnityEngine;

public sealed class OverlayFixer : MonoBehaviour
{
	public bool disableOnAwake = true;

	public float overlayDistance = 5;

	private Vector3 orgLocalPos_;

	private void Awake()
	{
		orgLocalPos_ = transform.localPosition;

		if (disableOnAwake) {
			enabled = false;
		}
	}

	private void OnDisable()
	{
		transform.localPosition = orgLocalPos_;
	}

	private void Update()
	{
		Transform tr = ViewCamera.instance.transform;
		Vector3 camPos = tr.position;
		Vector3 camForward = tr.forward;

		// Resetting first measures depth from the original spot, not last frame's result.
		transform.localPosition = orgLocalPos_;

		Vector3 pos = transform.position;
		float distance = Vector3.Dot(pos - camPos, camForward);
		// Example: depth 12 with overlayDistance 5 moves it 7 units back toward the camera.
		pos -= (distance - overlayDistance) * camForward;
		transform.position = pos;
	}
}
