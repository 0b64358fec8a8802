/*
 * Each frame rotates this object so its forward points from the ViewCamera toward the object, with
 * world up as up.
 */
using UnityEngine;

public class ViewCameraBillboard2 : MonoBehaviour, IBillboardView
{
    private Transform looking_;

    void Start()
    {
        looking_ = ViewCamera.instance.transform;
    }

    void Update()
    {
        UpdateBillboard(looking_);
    }

    public void UpdateBillboard(Transform target)
    {
        Quaternion viewRot2 = Quaternion.LookRotation(this.transform.position - target.position, Vector3.up);
        transform.rotation = viewRot2;
    }
}
