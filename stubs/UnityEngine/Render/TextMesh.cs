// Stand-in for the Unity engine (UnityEngine.TextMesh, Font, TextAnchor): plain data holders, no text is drawn.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4,
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
    }
}
