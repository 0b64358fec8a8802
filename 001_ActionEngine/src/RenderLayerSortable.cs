using UnityEngine;

/// <summary>
/// Marks a renderer that is sorted against the others by its distance from the camera; addDistance
/// is added to that distance, so a positive value draws it further back. The plain build draws
/// nothing, so the value is only kept.
/// </summary>
public sealed class RenderLayerSortable : MonoBehaviour
{
    public float addDistance;
}
