/// <summary>
/// Whether the app takes global input (the back key) now; turned off while a scene plays a
/// sequence that must not be interrupted.
/// </summary>
public sealed class EvledorInputManager : SingletonBehaviour<EvledorInputManager>
{
    private bool enabled_ = true;

    public bool GetEnabled()
    {
        return enabled_;
    }

    public void SetEnabled(bool enabled)
    {
        enabled_ = enabled;
    }
}
