// Stand-in for the Unity engine (UnityEngine.Rendering enums): the values that materials' stencil settings use.
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Equal = 3,
        Always = 8,
    }

    public enum StencilOp
    {
        Keep = 0,
        Replace = 2,
    }

    [System.Flags]
    public enum ColorWriteMask
    {
        All = 15,
    }
}
