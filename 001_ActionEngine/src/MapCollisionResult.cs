/*
 * Carries a collision cast result: its type, the block hit and its view position, which default to
 * null and a default coordinate.
 */
using UnityEngine;

public struct MapCollisionResult
{
    public MapCollisionType collisionType;
    public MapObjectBlock collider;
    public IntCoord collisionViewPos;
    public MapCollisionResult(MapCollisionType collisionType, MapObjectBlock collider = null, IntCoord collisionViewPos = default(IntCoord))
    {
        this.collisionType = collisionType;
        this.collider = collider;
        this.collisionViewPos = collisionViewPos;
    }
}
