// Stand-in for the Unity engine (UnityEngine.Bounds): plain axis-aligned box (center and extents).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        Vector3 center_;
        Vector3 extents_;

        public Bounds(Vector3 center, Vector3 size)
        {
            center_ = center;
            extents_ = size * 0.5f;
        }

        public Vector3 center { get { return center_; } set { center_ = value; } }
        public Vector3 extents { get { return extents_; } set { extents_ = value; } }
        public Vector3 size { get { return extents_ * 2f; } set { extents_ = value * 0.5f; } }
        public Vector3 min { get { return center_ - extents_; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return center_ + extents_; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            extents_ = (max - min) * 0.5f;
            center_ = min + extents_;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        public static bool operator ==(Bounds a, Bounds b) { return a.center_ == b.center_ && a.extents_ == b.extents_; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

        public bool Equals(Bounds other) { return center_.Equals(other.center_) && extents_.Equals(other.extents_); }
        public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
        public override int GetHashCode() { return center_.GetHashCode() ^ (extents_.GetHashCode() << 2); }

        public override string ToString() { return "Center: " + center_ + ", Extents: " + extents_; }
    }
}
