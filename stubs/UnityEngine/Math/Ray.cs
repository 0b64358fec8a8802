// Stand-in for the Unity engine (UnityEngine.Ray, UnityEngine.Plane): plain ray and plane math.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        Vector3 origin_;
        Vector3 direction_;

        public Ray(Vector3 origin, Vector3 direction)
        {
            origin_ = origin;
            direction_ = direction.normalized;
        }

        public Vector3 origin { get { return origin_; } set { origin_ = value; } }
        public Vector3 direction { get { return direction_; } set { direction_ = value.normalized; } }

        public Vector3 GetPoint(float distance) { return origin_ + direction_ * distance; }

        public override string ToString() { return "Origin: " + origin_ + ", Dir: " + direction_; }
    }

    [Serializable]
    public struct Plane
    {
        Vector3 normal_;
        float distance_;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal_ = inNormal.normalized;
            distance_ = -Vector3.Dot(normal_, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            normal_ = inNormal.normalized;
            distance_ = d;
        }

        public Vector3 normal { get { return normal_; } set { normal_ = value; } }
        public float distance { get { return distance_; } set { distance_ = value; } }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal_, point) + distance_; }
        public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal_);
            float ndot = -Vector3.Dot(ray.origin, normal_) - distance_;
            if (Math.Abs(vdot) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }
}
