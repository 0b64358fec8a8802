/*
 * Makes this camera follow a reference main camera at 35% strength. Start records both cameras'
 * starting rotation and field of view. Each LateUpdate applies 35% of the main camera's rotation
 * change and field-of-view change since Start on top of this camera's own starting values.
 */
using UnityEngine;

public sealed class BgCamera : MonoBehaviour {
	// Static
	const float STRETCH_RATIO = 0.35f;
	
	// Member
	//........................
	[SerializeField] private Camera mainCamera;
	private Camera myCamera_;
	private Quaternion myBaseRot_, mainBaseRotInv_;
	private float myBaseFov_, mainBaseFov_;
	
	// Event
	//........................
	void Start() {
		myCamera_ = GetComponent<Camera>();
		myBaseRot_ = transform.rotation;
		mainBaseRotInv_ = Quaternion.Inverse(mainCamera.transform.rotation);
		myBaseFov_ = myCamera_.fieldOfView;
		mainBaseFov_ = mainCamera.fieldOfView;
	}
	
	void LateUpdate() {
		// 회전
		Quaternion mainRot = mainCamera.transform.rotation;
		// Slerping from identity by 0.35 scales the rotation angle, so a 20° turn of the main
		// camera becomes 7° here.
		Quaternion relativeRot = Quaternion.Slerp(Quaternion.identity, mainRot * mainBaseRotInv_, STRETCH_RATIO);
		Quaternion rot = myBaseRot_ * relativeRot;
		transform.rotation = rot;
		
		// 시야각 (필드 오브 뷰)
		float mainFov = mainCamera.fieldOfView;
		float diff = mainFov - mainBaseFov_;
		// For example, a main field of view going from 60 to 70 adds 3.5 to this camera's starting
		// value.
		float fov = myBaseFov_ + diff * STRETCH_RATIO;
		myCamera_.fieldOfView = fov;
	}
}
