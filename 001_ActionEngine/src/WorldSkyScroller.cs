/*
 * Moves this object along local z opposite to the camera's z offset from scrollBasePosition,
 * scaled by scrollRatio, for parallax. For example, a start z of 50, camera z 100, base 0 and
 * ratio 0.3 give 20.
 */
using UnityEngine;

public class WorldSkyScroller : MonoBehaviour {
	public float scrollBasePosition;

	float myBasePos_;

	[SerializeField]
	float scrollRatio = 0.3f;

	//======================================================
	void Awake() {
		myBasePos_ = transform.localPosition.z;
	}

	//------------------------------------------------------
	void LateUpdate() {
		Transform camTr = World3DScene.Instance.MainCamera.transform;
		float camZ = camTr.position.z;

		float pos = camZ - scrollBasePosition;
		float z = myBasePos_ - pos * scrollRatio;
		Vector3 current = transform.localPosition;
		current.z = z;
		transform.localPosition = current;
	}
}
