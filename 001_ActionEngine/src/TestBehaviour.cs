using UnityEngine;

/// <summary>
/// A component with a Test() hook that a developer can trigger to try it out by hand; by default
/// the hook does nothing.
/// </summary>
public class TestBehaviour : MonoBehaviour
{
    public virtual void Test()
    {
    }
}
