/*
 * Implements IInputBridge over Unity's Input and InputInterface. Mouse reads go through
 * InputInterface, which switches to the played-back state. Keys, buttons, axes, typed text, scroll
 * and real touches read as empty whenever InputInterface.isPlayingInput is true, while sensors,
 * IME state and settings pass to Input in both modes. The Playing check runs on every access, so
 * the switch follows playback starting and stopping at once.
 */
using UnityEngine;

/// <summary>
/// Input as InputInterface sees it: while InputInterface plays a recording, the mouse and touches
/// come from the recording and keys, buttons and axes read as released; otherwise everything is
/// Input's.
/// </summary>
public sealed class InputInterfaceBridge : IInputBridge
{
    private static bool Playing
    {
        get { return InputInterface.isPlayingInput; }
    }

    /// <summary>
    /// Sensors are read from Input even during playback.
    /// </summary>
    public Vector3 acceleration { get { return Input.acceleration; } }
    public int accelerationEventCount { get { return Input.accelerationEventCount; } }
    public AccelerationEvent[] accelerationEvents { get { return Input.accelerationEvents; } }
    public bool anyKey { get { return !Playing && Input.anyKey; } }
    public bool anyKeyDown { get { return !Playing && Input.anyKeyDown; } }
    public Compass compass { get { return Input.compass; } }
    public bool compensateSensors
    {
        get { return Input.compensateSensors; }
        set { Input.compensateSensors = value; }
    }
    public Vector2 compositionCursorPos { get { return Input.compositionCursorPos; } }
    public string compositionString { get { return Input.compositionString; } }
    public DeviceOrientation deviceOrientation { get { return Input.deviceOrientation; } }
    public Gyroscope gyro { get { return Input.gyro; } }
    public IMECompositionMode imeCompositionMode { get { return Input.imeCompositionMode; } }
    public bool imeIsSelected { get { return Input.imeIsSelected; } }
    /// <summary>
    /// Typed text is blanked while playing; played-back cheats come through
    /// InputInterface.cheatString instead.
    /// </summary>
    public string inputString { get { return Playing ? string.Empty : Input.inputString; } }
    public Vector3 mousePosition { get { return InputInterface.mousePosition; } }
    public bool mousePresent { get { return Input.mousePresent; } }
    /// <summary>
    /// Input.mouseScrollDelta is a Vector2, so the cast gives z = 0.
    /// </summary>
    public Vector3 mouseScrollDelta { get { return Playing ? Vector3.zero : (Vector3)Input.mouseScrollDelta; } }
    public bool multiTouchEnabled
    {
        get { return Input.multiTouchEnabled; }
        set { Input.multiTouchEnabled = value; }
    }
    public bool simulateMouseWithTouches
    {
        get { return Input.simulateMouseWithTouches; }
        set { Input.simulateMouseWithTouches = value; }
    }
    public int touchCount { get { return Playing ? 0 : Input.touchCount; } }
    /// <summary>
    /// Returns a new empty array on each read while playing.
    /// </summary>
    public Touch[] touches { get { return Playing ? new Touch[0] : Input.touches; } }
    public int virtualTouchCount { get { return InputInterface.virtualTouchCount; } }
    /// <summary>
    /// Empty outside playback, since the virtual touches start empty and StopPlayInput resets them.
    /// </summary>
    public VirtualTouch[] virtualTouches { get { return InputInterface.virtualTouches; } }
    public bool touchSupported { get { return Input.touchSupported; } }

    public AccelerationEvent GetAccelerationEvent(int index)
    {
        return Input.GetAccelerationEvent(index);
    }

    public float GetAxis(string axisName)
    {
        return Playing ? 0f : Input.GetAxis(axisName);
    }

    public float GetAxisRaw(string axisName)
    {
        return Playing ? 0f : Input.GetAxisRaw(axisName);
    }

    public bool GetButton(string buttonName)
    {
        return !Playing && Input.GetButton(buttonName);
    }

    public bool GetButtonDown(string buttonName)
    {
        return !Playing && Input.GetButtonDown(buttonName);
    }

    public string[] GetJoystickNames()
    {
        return Input.GetJoystickNames();
    }

    public bool GetKey(KeyCode key)
    {
        return !Playing && Input.GetKey(key);
    }

    public bool GetKeyDown(KeyCode key)
    {
        return !Playing && Input.GetKeyDown(key);
    }

    public bool GetKeyUp(KeyCode key)
    {
        return !Playing && Input.GetKeyUp(key);
    }

    public bool GetMouseButton(int button)
    {
        // Follows playback, unlike GetKey and GetButton, which are simply false while playing.
        return InputInterface.GetMouseButton(button);
    }

    public bool GetMouseButtonDown(int button)
    {
        return InputInterface.GetMouseButtonDown(button);
    }

    public bool GetMouseButtonUp(int button)
    {
        return InputInterface.GetMouseButtonUp(button);
    }

    public Touch GetTouch(int index)
    {
        // Reads Input in either mode; while playing, touchCount is 0, so callers that stay below
        // it never reach this.
        return Input.GetTouch(index);
    }

    public VirtualTouch GetVirtualTouch(int index)
    {
        // An index at or past virtualTouchCount throws IndexOutOfRangeException.
        return InputInterface.virtualTouches[index];
    }

    public void ResetInputAxes()
    {
        // Resets only Input; InputInterface's virtual buttons and touches are untouched.
        Input.ResetInputAxes();
    }
}
