using UnityEngine;

/// <summary>
/// Glow around a world part; its strength follows the world's grey level through Alpha. A
/// ColorMultiplier on the same object takes the alpha.
/// </summary>
public sealed class HaloObject : MonoBehaviour
{
    private float alpha_ = 1.0f;

    public float Alpha
    {
        get { return alpha_; }
        set
        {
            alpha_ = value;

            var color = GetComponent<ColorMultiplier>();
            if (color != null)
            {
                color.Alpha = value;
            }
        }
    }
}
