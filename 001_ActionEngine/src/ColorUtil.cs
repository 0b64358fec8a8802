using UnityEngine;

public static class ColorUtil
{
    /// <summary>
    /// White with no alpha, so fading a color to it changes only the alpha.
    /// </summary>
    public static readonly Color transparent = new Color(1f, 1f, 1f, 0f);
}
