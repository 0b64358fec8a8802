using UnityEngine;

/// <summary>
/// Draws one texture of an atlas, repeated repeat times, each tile TileSize in world units. The
/// plain build draws nothing; the settings are kept for the scrollers that read them.
/// </summary>
public sealed class TextureAtlasRenderer : MonoBehaviour
{
    [SerializeField]
    private Texture[] textures = new Texture[0];
    [SerializeField]
    private int selectedIndex;
    [SerializeField]
    private Vector2 tileSize = Vector2.one;

    public Vector2 repeat = Vector2.one;

    /// <summary>
    /// Null when the selected index is outside the atlas.
    /// </summary>
    public Texture SelectedTexture
    {
        get
        {
            if (selectedIndex < 0 || selectedIndex >= textures.Length)
            {
                return null;
            }

            return textures[selectedIndex];
        }
    }

    public Vector2 TileSize
    {
        get { return tileSize; }
    }
}
