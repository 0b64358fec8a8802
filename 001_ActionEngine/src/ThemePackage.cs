/*
 * Asset holding a theme's sky sprite and its parallax and cloud layer settings, listed from near
 * to far.
 */
using UnityEngine;

[System.Serializable]
public sealed class SkyLayerSettings
{
    public ParallaxBackgroundSettings parallaxBackground;
    public CloudBrush cloudBrush;
}

public sealed class ThemePackage : ScriptableObject
{
    public Sprite sky;

    [Header("near to far")]
    public SkyLayerSettings[] skyLayers;
}
