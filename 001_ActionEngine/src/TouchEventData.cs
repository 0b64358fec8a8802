using UnityEngine;

/// <summary>
/// A click or drag point handed to every touch listener in turn; a listener that acts on it
/// marks it used, and later listeners see that.
/// </summary>
public sealed class TouchEventData
{
    public TouchEventData(Vector2 screenPosition)
    {
        this.screenPosition = screenPosition;
    }

    public readonly Vector2 screenPosition;

    public bool Used { get; private set; }

    public void Use()
    {
        Used = true;
    }
}
