/*
 * Mirrors the members of Unity's static Input class behind an interface, so callers read keys,
 * axes, mouse, touches and sensors through an implementation instead of the static API; it also
 * adds virtual touches, read through virtualTouchCount, virtualTouches and GetVirtualTouch beside
 * the real touch members.
 */
using UnityEngine;

public interface IInputBridge {
	Vector3 acceleration { get; }
	int accelerationEventCount { get; }
	AccelerationEvent[] accelerationEvents { get; }
	bool anyKey { get; }
	bool anyKeyDown { get; }
	Compass compass { get; }
	/// <summary>
	/// Only compensateSensors, multiTouchEnabled and simulateMouseWithTouches have setters; every
	/// other property is read-only.
	/// </summary>
	bool compensateSensors { get; set; }
	Vector2 compositionCursorPos { get; }
	string compositionString { get; }
	DeviceOrientation deviceOrientation { get; }
	Gyroscope gyro { get; }
	IMECompositionMode imeCompositionMode { get; }
	bool imeIsSelected { get; }
	string inputString { get; }
    Vector3 mousePosition { get; }
    bool mousePresent { get; }
    Vector3 mouseScrollDelta { get; }
    bool multiTouchEnabled { get; set; }
    bool simulateMouseWithTouches { get; set; }
    int touchCount { get; }
    Touch[] touches { get; }
    int virtualTouchCount { get; }
    VirtualTouch[] virtualTouches { get; }
    bool touchSupported { get; }

    /// <summary>
    /// As in Unity's Input, GetTouch and GetAccelerationEvent take an index below touchCount and
    /// accelerationEventCount.
    /// </summary>
    AccelerationEvent GetAccelerationEvent(int index);
    float GetAxis(string axisName);
    float GetAxisRaw(string axisName);
    bool GetButton(string buttonName);
    bool GetButtonDown(string buttonName);
    string[] GetJoystickNames();
    bool GetKey(KeyCode key);
    bool GetKeyDown(KeyCode key);
    bool GetKeyUp(KeyCode key);
    bool GetMouseButton(int button);
    bool GetMouseButtonDown(int button);
    bool GetMouseButtonUp(int button);
    Touch GetTouch(int index);
    VirtualTouch GetVirtualTouch(int index);
    void ResetInputAxes();
}
