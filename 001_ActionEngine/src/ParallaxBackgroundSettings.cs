using UnityEngine;

/// <summary>
/// How far a sky layer follows the camera: 0 stays with the world, 1 moves with the camera.
/// </summary>
[System.Serializable]
public sealed class ParallaxBackgroundSettings
{
    public Vector2 followRatio = new Vector2(0.5f, 0.5f);
}
