using UnityEngine;

/// <summary>
/// The box the camera keeps in view for an object: centered at origin from the object's position,
/// size across.
/// </summary>
public sealed class TrackingBox : MonoBehaviour
{
    public Vector3 origin;
    public Vector3 size = Vector3.one;
}
