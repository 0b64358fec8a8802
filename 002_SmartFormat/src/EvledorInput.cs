using UnityEngine;

/// <summary>
/// Key input for the game's own checks (back key, cheat keys, keyboard movement). It reads Input,
/// or the bridge set with SetInputBridge, e.g. one that plays recorded input back.
/// </summary>
public static class EvledorInput
{
    private static IInputBridge bridge_;

    /// <summary>
    /// Null goes back to reading Input.
    /// </summary>
    public static void SetInputBridge(IInputBridge bridge)
    {
        bridge_ = bridge;
    }

    public static bool GetKey(KeyCode key)
    {
        return bridge_ != null ? bridge_.GetKey(key) : Input.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return bridge_ != null ? bridge_.GetKeyDown(key) : Input.GetKeyDown(key);
    }
}
