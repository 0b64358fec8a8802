// Stand-in for the Unity engine (UnityEngine.Rect): plain 2D rectangle (x, y is the minimum corner).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        float x_;
        float y_;
        float width_;
        float height_;

        public Rect(float x, float y, float width, float height) { x_ = x; y_ = y; width_ = width; height_ = height; }

        public float x { get { return x_; } set { x_ = value; } }
        public float y { get { return y_; } set { y_ = value; } }
        public float width { get { return width_; } set { width_ = value; } }
        public float height { get { return height_; } set { height_ = value; } }

        public Vector2 size { get { return new Vector2(width_, height_); } set { width_ = value.x; height_ = value.y; } }
        public Vector2 center
        {
            get { return new Vector2(x_ + width_ / 2f, y_ + height_ / 2f); }
            set { x_ = value.x - width_ / 2f; y_ = value.y - height_ / 2f; }
        }

        public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

        // xMin is x and xMax is x + width (even for a negative width); setting a side keeps the opposite one.
        public float xMin { get { return x_; } set { float old = xMax; x_ = value; width_ = old - x_; } }
        public float yMin { get { return y_; } set { float old = yMax; y_ = value; height_ = old - y_; } }
        public float xMax { get { return x_ + width_; } set { width_ = value - x_; } }
        public float yMax { get { return y_ + height_; } set { height_ = value - y_; } }

        public static bool operator ==(Rect a, Rect b) { return a.x_ == b.x_ && a.y_ == b.y_ && a.width_ == b.width_ && a.height_ == b.height_; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }

        /// <summary>
        /// Equals goes through == here, so a Rect with a NaN field is not Equal to itself; Unity's
        /// Rect.Equals compares each field with float.Equals, where NaN equals NaN.
        /// </summary>
        public bool Equals(Rect other) { return this == other; }
        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return x_.GetHashCode() ^ (width_.GetHashCode() << 2) ^ (y_.GetHashCode() >> 2) ^ (height_.GetHashCode() >> 1); }

        public override string ToString()
        {
            return "(x:" + Vector3.F(x_, "F2") + ", y:" + Vector3.F(y_, "F2") + ", width:" + Vector3.F(width_, "F2") + ", height:" + Vector3.F(height_, "F2") + ")";
        }
    }
}
