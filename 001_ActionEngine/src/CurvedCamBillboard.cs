/*
 * After the camera has moved each frame, turns the object to face along its depth offset from the
 * curved camera, on top of the rotation it had at Start.
 */
using UnityEngine;
using Backpack;


public sealed class CurvedCamBillboard : MonoBehaviour
{
    Quaternion baseRot_;
    Transform cameraTr_;

    public CurvedCamBillboard()
    {

    }


	void Start () 
    {
        var curved_cam = Locator.Resolve<CurvedCamera>();
        cameraTr_ = curved_cam.transform;

        baseRot_ = transform.rotation;
	}

    void UpdateBillboard()
    {
        var diff = transform.position - cameraTr_.position;
        diff.x = 0.0f;
        diff.y = 0.0f;

        var look_rot = baseRot_ * Quaternion.LookRotation( diff );

        transform.rotation = look_rot;
    }

	void LateUpdate () 
    {
        UpdateBillboard();
	}
}
