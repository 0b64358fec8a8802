/*
 * Returns the snapped form of a position for a given rotation.
 */
using UnityEngine;

public interface IMapSnappable
{
    Vector3 SnapPosition(Vector3 position, Vector3 rotation);
}
