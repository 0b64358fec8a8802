/*
 * Drives a curved-world effect: each LateUpdate publishes the bend parameters as global shader
 * floats, caches the origin and then calls every registered component. GetCurvedPosition bends a
 * world point on the CPU, and the components use it to move colliders and transforms. A point's
 * depth past the origin picks one of three pieces: a first arc, an arc of radius secondRadius, or
 * a straight run. The cached origin is current only after this LateUpdate has run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Backpack;


[ExecuteInEditMode()]
[RequireComponent(typeof(Camera))]
public sealed class CurvedCamera : MonoBehaviour
{
    public static CurvedCamera Default{ get; private set; }
    public Vector3 OriginPosition { get { return transform.position + new Vector3( 0f, originY, originZ ); } }

    public float originY;
    public float originZ;
    public float firstRangePsi;
    public float secondRadius;
    public float secondRangePsi;
    public Transform cullEye;

    Camera cam_;

    readonly List<ICurvedCameraComponent> components_ = new List<ICurvedCameraComponent>( 100 );

    int originYId_;
    int originZId_;
    int psi0Id_, r1Id_, psi1Id_, ratioId_;

    /// <summary>
    /// Called from OnEnable, which also runs in edit mode because of ExecuteInEditMode.
    /// </summary>
    void EnsureFields()
    {
        cam_ = GetComponent<Camera>();

        originYId_ = Shader.PropertyToID( "Curved_OriginY" );
        originZId_ = Shader.PropertyToID( "Curved_OriginZ" );
        psi0Id_ = Shader.PropertyToID( "Curved_Psi0" );
        r1Id_ = Shader.PropertyToID( "Curved_R1" );
        psi1Id_ = Shader.PropertyToID( "Curved_Psi1" );

        ratioId_ = Shader.PropertyToID( "Curved_Ratio" );
    }

    void Awake()
    {
        Default = this;
    }

    void OnEnable()
    {
        EnsureFields();

        // Set to 1 here and back to 0 in OnDisable, so the global value follows whether this
        // camera is enabled.
        Shader.SetGlobalFloat( ratioId_, 1f );
    }

    void OnDisable()
    {
        Shader.SetGlobalFloat( ratioId_, 0f );
    }

    Vector3 cachedOriginPosition_ = Vector3.zero;

    void LateUpdate()
    {
        var origin_pos = OriginPosition;
        Shader.SetGlobalFloat( originYId_, origin_pos.y );
        Shader.SetGlobalFloat( originZId_, origin_pos.z );
        Shader.SetGlobalFloat( psi0Id_, firstRangePsi );
        Shader.SetGlobalFloat( r1Id_, secondRadius );
        Shader.SetGlobalFloat( psi1Id_, secondRangePsi );

        // Lets calls with usedCachedOriginPosition read this frame's origin even if the transform
        // moves before they run.
        cachedOriginPosition_ = origin_pos;

        for( int i = 0, count = components_.Count; i < count; ++i )
        {
            components_[i].OnCameraUpdate();
        }
    }

    void OnPreCull()
    {
        if( cullEye != null )
        {
            // A z scale of -1 matches camera space, where the view looks down negative z; culling
            // uses this eye, and OnPreRender restores the normal matrix before drawing.
            Matrix4x4 m = Matrix4x4.TRS( cullEye.position, cullEye.rotation, new Vector3( 1f, 1f, -1f ) );

            cam_.worldToCameraMatrix = m.inverse;
        }
    }

    void OnPreRender() 
    {
        cam_.ResetWorldToCameraMatrix();
    }

    Vector3 _makeRotated( Vector3 V, float theta, float x )
    {
        float cos = ( float )Math.Cos( theta );
        float sin = ( float )Math.Sin( theta );

        var xp = new Vector3( x, V.y * cos - V.z * sin, V.y * sin + V.z * cos );

        return xp;
    }


    public void AddComponent( ICurvedCameraComponent component )
    {
        components_.Add( component );
    }

    public void RemoveComponent( ICurvedCameraComponent component )
    {
        components_.Remove( component );
    }

    public Vector3 GetCurvedPosition( Vector3 worldPosition, bool usedCachedOriginPosition = false )
    {
        if( enabled == false )
        {
            return worldPosition;
        }

        Vector3 origin_pos = usedCachedOriginPosition ? cachedOriginPosition_ : OriginPosition;

        var vA = worldPosition;
        var vO = new Vector3( vA.x, origin_pos.y, origin_pos.z );

        var vB = new Vector3( vO.x, 0f, vO.z );

        var psi0 = firstRangePsi;
        var psi1 = secondRangePsi;

        var r1 = secondRadius;

        var s = vA.z - vB.z;
        var h1 = vB.y - vO.y;

        var t1 = psi0 * h1;
        var h2_r1 = psi1 * r1;

        var ret_position = worldPosition;
        // With originY 10, h1 is -10, and with psi0 0.5, t1 is -5, so only s up to -5 takes the
        // first arc.
        if( s <= t1 )
        {
            var theta = s / h1;
            var vA_0 = new Vector3( 0f, vA.y - vO.y, 0f );

            ret_position = _makeRotated( vA_0, theta, 0f ) + vO;
        }
        else
        {
            var vB_0 = vB - vO;
            var vB_0_r = _makeRotated( vB_0, psi0, 0f );

            // The second arc's center is vB rotated about vO by psi0, scaled by 1 - r1/h1.
            var vO2 = vB_0_r * ( 1f - r1 / h1 ) + vO;
            var vA_0 = new Vector3( 0f, vA.y + r1, 0f );

            if( s <= t1 + h2_r1 )
            {
                var ss_p3 = s - t1;
                var theta = ss_p3 / r1;

                ret_position = _makeRotated( vA_0, psi0 + theta, 0f ) + vO2;
            }
            else
            {
                var p5 = _makeRotated( vA_0, psi0 + psi1, 0f ) + vO2;
                var s_five = s - t1 - h2_r1;

                // Past both arcs the point leaves p5 along the radius turned a quarter turn, that
                // is tangent to the arc, by the remaining distance s_five.
                ret_position = _makeRotated( p5 - vO2, Mathf.PI * 0.5f, 0f ).normalized * s_five + p5;
            }
        }

        return ret_position;
    }
}
