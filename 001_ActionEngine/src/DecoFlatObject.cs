/*
 * Decoration whose snapping rounds only y to the nearest integer, keeping x and z.
 */
using UnityEngine;

public class DecoFlatObject : FlatObject
{
    public override Vector3 SnapPosition(Vector3 position, Vector3 rotation)
    {
        position.y = Mathf.RoundToInt(position.y);

        return position;
    }
}
