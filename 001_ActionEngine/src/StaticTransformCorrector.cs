/*
 * On each camera update, resets the object to its stored local position and then, unless the
 * camera is further along z than the object, moves it to the curved position built from the cached
 * origin. When applyLocalPosOnAwake is set, localPos is taken from the authored transform in
 * Awake.
 */
using UnityEngine;


public sealed class StaticTransformCorrector : MonoBehaviour, ICurvedCameraComponent
{
    public bool applyLocalPosOnAwake = true;
    public Vector3 localPos;

    CurvedCamera curvedCam_;

    void ICurvedCameraComponent.OnCameraUpdate()
    {
        // Resetting first keeps the bend from stacking on top of last frame's curved position.
        transform.localPosition = localPos;

        var pos = transform.position;

        var camPos = curvedCam_.transform.position;
        if( camPos.z > pos.z )
        {//off.
            return;
        }
                                        
        var curved_pos = curvedCam_.GetCurvedPosition( pos, true );

        transform.position = curved_pos;
    }

    void Awake()
    {
        curvedCam_ = Backpack.Locator.Resolve<CurvedCamera>();

        if( applyLocalPosOnAwake == true )
        {
            localPos = transform.localPosition;
        }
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
