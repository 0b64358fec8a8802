/*
 * Integer 3D grid coordinate with conversions to and from Unity's Vector3, unit constants for each
 * axis, per-axis sign, Manhattan length, vector arithmetic, and a comma-separated text form that
 * Parse reads back from ToShortString. Equality and hashing both use all three axes, so values
 * with the same axes act as the same dictionary key.
 */
using UnityEngine;

[System.Serializable]
public struct IntCoord
{
    public int x;

    public int y;

    public int z;

    public IntCoord(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public IntCoord(IntCoord copy)
    {
        x = copy.x;
        y = copy.y;
        z = copy.z;
    }

    /// <summary>
    /// Each axis is rounded to the nearest integer, and Unity rounds an exact half to the even
    /// neighbour: (1.4, -0.6, 2.5) becomes (1, -1, 2).
    /// </summary>
    public IntCoord(Vector3 vec3)
    {
        x = Mathf.RoundToInt(vec3.x);
        y = Mathf.RoundToInt(vec3.y);
        z = Mathf.RoundToInt(vec3.z);
    }

    public static IntCoord right
    {
        get { return right_; }
    }

    public static IntCoord up
    {
        get { return up_; }
    }

    public static IntCoord front
    {
        get { return front_; }
    }

    public static IntCoord down
    {
        get { return new IntCoord(0, -1, 0); }
    }

    public static IntCoord left
    {
        get { return new IntCoord(-1, 0, 0); }
    }

    public static IntCoord Zero
    {
        get { return new IntCoord(0, 0, 0); }
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }

    public override string ToString()
    {
        return string.Format("[IntCoord: x={0}, y={1}, z={2}]", x, y, z);
    }

    public string ToShortString()
    {
        return string.Format("{0},{1},{2}", x, y, z);
    }

    /// <summary>
    /// Gives the sign of each axis, not a unit-length vector: (3, -7, 0) becomes (1, -1, 0).
    /// </summary>
    public IntCoord Normalize()
    {
        return new IntCoord(Normalize(x), Normalize(y), Normalize(z));
    }

    /// <summary>
    /// Manhattan length, the sum of the absolute axes: (2, -3, 1) gives 6.
    /// </summary>
    public int Magnitude()
    {
        return Mathf.Abs(x) + Mathf.Abs(y) + Mathf.Abs(z);
    }

    private static int Normalize(int value)
    {
        if (value > 0) {
            return 1;
        }
        if (value < 0) {
            return -1;
        }
        return 0;
    }

    public override bool Equals(object obj)
    {
        IntCoord other = (IntCoord)obj;
        return other.x == x && other.y == y && other.z == z;
    }

    /// <summary>
    /// Reads up to three comma-separated integers in x, y, z order. Missing trailing parts stay 0,
    /// so "4,5" gives (4, 5, 0). Extra parts are ignored, and any part that is not an integer makes
    /// int.Parse throw.
    /// </summary>
    public static IntCoord Parse(string str)
    {
        string[] parts = str.Split(',');
        int px = 0, py = 0, pz = 0;
        if (parts.Length >= 3) {
            pz = int.Parse(parts[2]);
        }
        if (parts.Length >= 2) {
            py = int.Parse(parts[1]);
        }
        if (parts.Length >= 1) {
            px = int.Parse(parts[0]);
        }
        return new IntCoord(px, py, pz);
    }

    public override int GetHashCode()
    {
        return HashCode.GetHashCode(x, y, z);
    }

    public IntCoord Clone()
    {
        return new IntCoord(this);
    }

    public static IntCoord operator +(IntCoord a, IntCoord b)
    {
        return new IntCoord(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static IntCoord operator -(IntCoord a, IntCoord b)
    {
        return new IntCoord(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static IntCoord operator *(IntCoord a, int b)
    {
        return new IntCoord(a.x * b, a.y * b, a.z * b);
    }

    public static bool operator ==(IntCoord a, IntCoord b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(IntCoord a, IntCoord b)
    {
        return !a.Equals(b);
    }

    public static implicit operator Vector3(IntCoord c)
    {
        return c.ToVector3();
    }

    /// <summary>
    /// Backing values for right, up and front. Down, left and Zero build a new value on each call
    /// instead.
    /// </summary>
    private static IntCoord right_ = new IntCoord(1, 0, 0);

    private static IntCoord up_ = new IntCoord(0, 1, 0);

    private static IntCoord front_ = new IntCoord(0, 0, 1);
}
