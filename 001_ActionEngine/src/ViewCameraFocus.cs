/*
 * Moves a ViewCamera's pivot toward a point built from tracked Transforms and keyed fixed
 * positions. In each LateUpdate, Focus chooses a target pivot and UpdatePivot smooth-damps the
 * current pivot toward it. The target is a locked position, the center of the targets' bounding
 * box, or a blend of that center with the scene center. FocusNow jumps straight to the target
 * instead. Awake records the singleton instance and the starting speed that RestoreMovingSpeed
 * returns to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent(typeof(ViewCamera))]
public class ViewCameraFocus : MonoBehaviour
{
    public static ViewCameraFocus instance;
    public Transform mainTarget;
    public float movingSpeed = 3.0f;
    public Vector3 focusAlpha = Vector3.zero;

    /// <summary>
    /// Value of movingSpeed captured in Awake, so later speed changes can be undone.
    /// </summary>
    float orgMovingSpeed_;

    ViewCamera viewCamera;
    /// <summary>
    /// Transforms are read each frame, so moving targets keep being followed.
    /// </summary>
    ArrayList focusTargets_ = new ArrayList();
    /// <summary>
    /// Fixed positions keyed by name.
    /// </summary>
    Dictionary<string, Vector3> focusTargetVecs_ = new Dictionary<string, Vector3>();
    Vector3 targetPivot_ = Vector3.zero;
    Vector3 curPivot_ = Vector3.zero;
    /// <summary>
    /// SmoothDamp velocity carried between frames and cleared when the pivot snaps.
    /// </summary>
    Vector3 dampVelocity_ = Vector3.zero;

    bool isLocked_ = false;
    Vector3 lockingPosition_;

    bool isCenterFocusing_ = false;

    static float defaultMovingSpeed_ = 3.0f;

    void Awake ()
    {
        instance = this;
        viewCamera = GetComponent<ViewCamera>();
        orgMovingSpeed_ = movingSpeed;
    }

    public static float DefaultMovingSpeed
    {
        get { return ViewCameraFocus.defaultMovingSpeed_; }
    }

    public int TargetCount { get { return focusTargets_.Count; } }
    public bool isLocked { get { return isLocked_; } }

    public bool isCenterFocusing
    {
        get { return isCenterFocusing_; }
        set { isCenterFocusing_ = value; }
    }

    public void RestoreMovingSpeed ()
    {
        movingSpeed = orgMovingSpeed_;
    }

    public void Lock (Vector3 lockingPosition)
    {
        isLocked_ = true;
        lockingPosition_ = lockingPosition;
    }

    public void Unlock ()
    {
        isLocked_ = false;
    }

    public void ClearFocusTargets ()
    {
        focusTargets_.Clear();
        focusTargetVecs_.Clear();
    }

    public void AddToFocusTarget (string key, Vector3 pos)
    {
        // Dictionary.Add throws if the key is already present.
        focusTargetVecs_.Add(key, pos);
    }

    public void RemoveFromFocusTarget (string key)
    {
        focusTargetVecs_.Remove(key);
    }

    public void AddToFocusTarget (Transform target)
    {
        if (focusTargets_.Contains(target))
        {
            return;
        }
        focusTargets_.Add(target);
    }

    public void RemoveFromFocusTarget (Transform target)
    {
        if (!focusTargets_.Contains(target))
        {
            return;
        }
        focusTargets_.Remove(target);
    }

    Vector3 _ComputeFocusPos ()
    {
        // With nothing tracked, the pivot follows mainTarget, which must then be assigned.
        if (focusTargets_.Count == 0 && focusTargetVecs_.Count == 0)
        {
            return mainTarget.position;
        }

        // The bounds start inverted so that the first point sets both corners.
        var bbMax = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
        var bbMin = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

        foreach (Transform target in focusTargets_)
        {
            var pos = target.position;
            bbMax.x = Mathf.Max(bbMax.x, pos.x);
            bbMax.y = Mathf.Max(bbMax.y, pos.y);
            bbMax.z = Mathf.Max(bbMax.z, pos.z);
            bbMin.x = Mathf.Min(bbMin.x, pos.x);
            bbMin.y = Mathf.Min(bbMin.y, pos.y);
            bbMin.z = Mathf.Min(bbMin.z, pos.z);
        }

        foreach (Vector3 pos in focusTargetVecs_.Values)
        {
            bbMax.x = Mathf.Max(bbMax.x, pos.x);
            bbMax.y = Mathf.Max(bbMax.y, pos.y);
            bbMax.z = Mathf.Max(bbMax.z, pos.z);
            bbMin.x = Mathf.Min(bbMin.x, pos.x);
            bbMin.y = Mathf.Min(bbMin.y, pos.y);
            bbMin.z = Mathf.Min(bbMin.z, pos.z);
        }

        // Gives the center of the axis-aligned box; for example, points (0,0,0) and (4,2,0) give
        // (2,1,0).
        return (bbMax + bbMin) * 0.5f;
    }

    // NOTE: Should be called after target updated frame.
    public void FocusNow ()
    {
        // Focus must run first so that UpdatePivot snaps to this frame's target rather than the
        // previous one.
        Focus();
        UpdatePivot(false);
    }

    void Focus ()
    {
        Vector3 targetPivot;
        if (isLocked_)
        {
            // Every branch adds half of focusAlpha as a fixed offset.
            targetPivot = lockingPosition_ + focusAlpha * 0.5f;
        }
        else if (isCenterFocusing_)
        {
            targetPivot = _ComputeFocusPos() + focusAlpha * 0.5f;
        }
        else
        {
            Vector3 focusPos = Vector3.up * 0.5f + _ComputeFocusPos();
            Vector3 centerPos = GameScene.instance.CenterPos;
            // Goes 35% of the way from the scene center to the focus point, which is raised by
            // half a unit; for example, center (0,0,0) and focus (10,0.5,0) give (3.5,0.175,0).
            targetPivot = Vector3.Lerp(centerPos, focusPos, 0.35f) + focusAlpha * 0.5f;
        }
        targetPivot_ = targetPivot;
    }

    void LateUpdate ()
    {
        Focus();
        UpdatePivot(true);
    }

    void UpdatePivot (bool tween)
    {
        if (tween)
        {
            // movingSpeed acts as SmoothDamp's smooth time, so larger values move the pivot more
            // slowly.
            curPivot_ = Vector3.SmoothDamp(curPivot_, targetPivot_,
                ref dampVelocity_, movingSpeed);
        }
        else
        {
            // Snapping clears the velocity so the next smoothed frame does not carry old momentum.
            curPivot_ = targetPivot_;
            dampVelocity_ = Vector3.zero;
        }
        viewCamera.Pivot = curPivot_;
    }
}
