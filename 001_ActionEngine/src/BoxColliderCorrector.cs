/*
 * Moves a box collider's center so it matches the curved position of its object: on each camera
 * update the transform's curved world position is turned into local space, and the center recorded
 * in Awake is added to it.
 */
using UnityEngine;


public sealed class BoxColliderCorrector : MonoBehaviour, ICurvedCameraComponent
{
    CurvedCamera curvedCam_;
    BoxCollider boxCollider_;
    Vector3 centerOffset_;

    public BoxColliderCorrector()
    {

    }

    void ICurvedCameraComponent.OnCameraUpdate()
    {
        Vector3 curved_pos = curvedCam_.GetCurvedPosition( transform.position, true );
        var local_pos = transform.InverseTransformPoint( curved_pos );

        boxCollider_.center = local_pos + centerOffset_;
    }

	void Awake () 
    {
        curvedCam_ = Backpack.Locator.Resolve<CurvedCamera>();

        boxCollider_ = GetComponent<BoxCollider>();
        // Saved once, so the authored center stays an offset and is not overwritten by each
        // update.
        centerOffset_ = boxCollider_.center;
	}

    void OnEnable()
    {
        curvedCam_.AddComponent( this );
    }

    void OnDisable()
    {
        if( curvedCam_ != null )
        {
            curvedCam_.RemoveComponent( this );
        }
    }
}
