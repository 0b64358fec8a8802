// Stand-in for the Unity editor (namespace UnityEditor): no editor runs here; CloudBrush.cs only imports the namespace.
namespace UnityEditor
{
    // Holds the namespace so that `using UnityEditor;` resolves; CloudBrush calls no editor member.
    internal static class EditorNamespace
    {
    }
}
