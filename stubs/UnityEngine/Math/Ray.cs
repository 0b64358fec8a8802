// Stand-in for the Unity engine (UnityEngine.Ray): a plain ray (origin and unit direction).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        Vector3 origin_;
        Vector3 direction_;

        public Vector3 origin { get { return origin_; } set { origin_ = value; } }
        public Vector3 direction { get { return direction_; } set { direction_ = value.normalized; } }

        public override string ToString() { return "Origin: " + origin_ + ", Dir: " + direction_; }
    }
}
