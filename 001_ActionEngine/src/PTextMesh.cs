using UnityEngine;

/// <summary>
/// Text drawn as a mesh in the world, as on the level numbers and text balloons. The plain build
/// keeps what it is given and draws nothing.
/// </summary>
public sealed class PTextMesh : MonoBehaviour
{
    [SerializeField]
    private string text = string.Empty;
    [SerializeField]
    private Color color = Color.white;
    [SerializeField]
    private float characterSize = 1.0f;
    [SerializeField]
    private Font font;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public Color Color
    {
        get { return color; }
        set { color = value; }
    }

    public float CharacterSize
    {
        get { return characterSize; }
        set { characterSize = value; }
    }

    public Font Font
    {
        get { return font; }
        set { font = value; }
    }
}
