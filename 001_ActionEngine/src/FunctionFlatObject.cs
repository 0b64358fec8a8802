/*
 * Map object that rounds only y when snapping, e.g. 3.7 becomes 4.
 */
using UnityEngine;

public class FunctionFlatObject : FlatObject, IMapNonAlignable
{
    public override Vector3 SnapPosition(Vector3 position, Vector3 rotation)
    {
        position.y = Mathf.RoundToInt(position.y);

        return position;
    }
}
