using UnityEngine;

/// <summary>
/// Tint of an object and its children: the object is drawn with color, multiplied by the tint of
/// the nearest ColorMultiplier above it unless affectedByParent is off. The plain build draws
/// nothing, so the tint is only kept.
/// </summary>
public sealed class ColorMultiplier : MonoBehaviour
{
    public Color color = Color.white;

    /// <summary>
    /// False keeps the tints of the objects above from reaching this one.
    /// </summary>
    public bool affectedByParent = true;

    /// <summary>
    /// The alpha of color.
    /// </summary>
    public float Alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}
