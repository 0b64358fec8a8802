// Stand-in for the Unity engine (UnityEngine.Assertions, UnityEngine.Profiling, UnityEngine.Serialization): the code imports these namespaces but calls none of their members.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
    }
}

namespace UnityEngine.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : System.Attribute
    {
    }
}
