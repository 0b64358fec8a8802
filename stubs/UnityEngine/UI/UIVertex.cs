// Stand-in for the Unity engine (UnityEngine.UIVertex): the vertex that UI graphics fill; plain data.
namespace UnityEngine
{
    public struct UIVertex
    {
    }
}
