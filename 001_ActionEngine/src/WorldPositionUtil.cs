/*
 * Converts grid and float positions between world space and the views named by ViewType, each view
 * being a quarter turn about the y axis. GetWorldPos undoes GetViewPos for the same view. The
 * three-argument overload goes from one view to another by passing through world space.
 */
using System.Runtime.Remoting;
using UnityEngine;

public static class WorldPositionUtil
{
    /// <summary>
    /// Rounds each axis the same way as the IntCoord(Vector3) constructor.
    /// </summary>
    public static IntCoord FromVectorPosition(Vector3 pos)
    {
        IntCoord c = new IntCoord(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
        return c;
    }

    public static Vector3 ToVector3(IntCoord platformPos)
    {
        return new Vector3(platformPos.x, platformPos.y, platformPos.z);
    }

    public static IntCoord GetViewPos(IntCoord worldPos, ViewType viewType)
    {
        int x = worldPos.x, y = worldPos.y, z = worldPos.z;
        // RIGHT maps (x, y, z) to (-z, y, x), so (1, 0, 2) becomes (-2, 0, 1). BACK negates x and
        // z, and LEFT maps to (z, y, -x). Any other view leaves the position unchanged.
        if (viewType == ViewType.RIGHT) {
            return new IntCoord(-z, y, x);
        }
        else if (viewType == ViewType.BACK) {
            return new IntCoord(-x, y, -z);
        }
        else if (viewType == ViewType.LEFT) {
            return new IntCoord(z, y, -x);
        }
        return worldPos;
    }

    public static Vector3 GetViewPos(Vector3 worldPos, ViewType viewType)
    {
        float x = worldPos.x, y = worldPos.y, z = worldPos.z;
        if (viewType == ViewType.RIGHT) {
            return new Vector3(-z, y, x);
        }
        else if (viewType == ViewType.BACK) {
            return new Vector3(-x, y, -z);
        }
        else if (viewType == ViewType.LEFT) {
            return new Vector3(z, y, -x);
        }
        return worldPos;
    }

    /// <summary>
    /// Inverse of GetViewPos: RIGHT takes (-2, 0, 1) back to (1, 0, 2), and BACK is its own
    /// inverse.
    /// </summary>
    public static IntCoord GetWorldPos(IntCoord viewPos, ViewType srcViewType)
    {
        int x = viewPos.x, y = viewPos.y, z = viewPos.z;
        if (srcViewType == ViewType.RIGHT) {
            return new IntCoord(z, y, -x);
        }
        else if (srcViewType == ViewType.BACK) {
            return new IntCoord(-x, y, -z);
        }
        else if (srcViewType == ViewType.LEFT) {
            return new IntCoord(-z, y, x);
        }
        return viewPos;
    }

    public static Vector3 GetWorldPos(Vector3 viewPos, ViewType srcViewType)
    {
        float x = viewPos.x, y = viewPos.y, z = viewPos.z;
        if (srcViewType == ViewType.RIGHT) {
            return new Vector3(z, y, -x);
        }
        else if (srcViewType == ViewType.BACK) {
            return new Vector3(-x, y, -z);
        }
        else if (srcViewType == ViewType.LEFT) {
            return new Vector3(-z, y, x);
        }
        return viewPos;
    }

    /// <summary>
    /// viewPos is read as a position in srcType's view and is returned in destType's view.
    /// </summary>
    public static IntCoord GetViewPos(IntCoord viewPos, ViewType srcType, ViewType destType)
    {
        IntCoord worldPos = GetWorldPos(viewPos, srcType);
        return GetViewPos(worldPos, destType);
    }
}
