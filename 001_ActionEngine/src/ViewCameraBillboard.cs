/*
 * Each frame turns this object to the camera's horizontal facing by building a rotation from the
 * ViewCamera's forward and zeroing the quaternion's x and z.
 */
using UnityEngine;

public class ViewCameraBillboard : MonoBehaviour, IBillboardView
{
    private Transform looking_;

    void Start()
    {
        looking_ = ViewCamera.instance.transform;
    }

    public void UpdateBillboard(Transform target)
    {
        Quaternion viewRot1 = Quaternion.LookRotation(target.forward, Vector3.up);
        viewRot1.x = 0f;
        viewRot1.z = 0f;
        transform.rotation = viewRot1;
    }

    void Update()
    {
        UpdateBillboard(looking_);
    }
}
