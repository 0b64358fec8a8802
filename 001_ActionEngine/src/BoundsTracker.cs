using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the bounds of the level's visible blocks (each tracked transform stands for a unit
/// block) and of tracking boxes such as the boss's, so the camera can frame them all.
/// Rebuild recomputes the bounds after tracked objects change.
/// </summary>
public sealed class BoundsTracker
{
    readonly List<Transform> transforms_ = new List<Transform>();
    readonly List<TrackingBox> boxes_ = new List<TrackingBox>();
    Bounds bounds_;

    public Vector3 Min
    {
        get { return bounds_.min; }
    }

    public Vector3 CenterPos
    {
        get { return bounds_.center; }
    }

    public void AddTrackingTransform(Transform tr)
    {
        transforms_.Add(tr);
    }

    public void AddTrackingBox(TrackingBox box)
    {
        if (!boxes_.Contains(box))
        {
            boxes_.Add(box);
        }
    }

    public void ClearTrackingObjects()
    {
        transforms_.Clear();
        boxes_.Clear();
    }

    public void Rebuild()
    {
        var first = true;
        foreach (var tr in transforms_)
        {
            if (tr != null)
            {
                Encapsulate(new Bounds(tr.position, Vector3.one), ref first);
            }
        }
        foreach (var box in boxes_)
        {
            if (box != null)
            {
                Encapsulate(new Bounds(box.transform.position + box.origin, Vector3.one), ref first);
            }
        }
        if (first)
        {
            bounds_ = new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    void Encapsulate(Bounds b, ref bool first)
    {
        if (first)
        {
            bounds_ = b;
            first = false;
        }
        else
        {
            bounds_.Encapsulate(b);
        }
    }

    /// <summary>
    /// The orthographic size that shows the whole bounds seen from the camera angle: half the
    /// bounds' height on screen, or with fitWidth half their width over the screen's aspect when
    /// that is larger, plus the margin.
    /// </summary>
    public float ComputeCameraProjectionSize(Vector3 angle, bool fitWidth, float margin = 1.0f)
    {
        var toCamera = Quaternion.Inverse(Quaternion.Euler(angle));
        var center = bounds_.center;
        var ext = bounds_.extents;
        float halfWidth = 0f;
        float halfHeight = 0f;
        for (int i = 0; i < 8; ++i)
        {
            var corner = new Vector3(
                (i & 1) == 0 ? -ext.x : ext.x,
                (i & 2) == 0 ? -ext.y : ext.y,
                (i & 4) == 0 ? -ext.z : ext.z);
            var p = toCamera * corner;
            halfWidth = Mathf.Max(halfWidth, Mathf.Abs(p.x));
            halfHeight = Mathf.Max(halfHeight, Mathf.Abs(p.y));
        }
        var size = halfHeight;
        if (fitWidth && Screen.height > 0)
        {
            size = Mathf.Max(size, halfWidth * Screen.height / Screen.width);
        }
        return size + margin;
    }
}
