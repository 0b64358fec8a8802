/*
 * Evaluates a cubic Bezier curve through four fixed control points; ContrastController samples it
 * to build its tone curve.
 */
using UnityEngine;

public class BezierCurve
{
    private Vector2 p0_;
    private Vector2 p1_;
    private Vector2 p2_;
    private Vector2 p3_;

    public BezierCurve(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
        p0_ = p0;
        p1_ = p1;
        p2_ = p2;
        p3_ = p3;
    }

    /// <summary>
    /// In Bernstein form, t=0 yields p0 and t=1 yields p3; t outside 0..1 is not clamped.
    /// </summary>
    public Vector2 calculatePoint(float t)
    {
        var inv = 1.0f - t;
        var tt = t * t;
        var invinv = inv * inv;
        var invinvinv = invinv * inv;
        var ttt = tt * t;

        var pos = invinvinv * p0_;
        pos += 3.0f * invinv * t * p1_;
        pos += 3.0f * inv * tt * p2_;
        pos += ttt * p3_;

        return pos;
    }
}
