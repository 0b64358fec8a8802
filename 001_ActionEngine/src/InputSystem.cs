/*
 * Polls the registered input devices every frame for a direction. The first device that returns a
 * nonzero value wins, in the order the devices were added. OnControlDirectionChanged fires only
 * when the result changes. A keyboard device is registered in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputSystem : MonoBehaviour
{
    public static InputSystem Instance
    {
        get;
        private set;
    }

    public event Action<int> OnControlDirectionChanged;
    public int ControlDirection { get; private set; }

    List<IInputDevice> inputDevices_ = new List<IInputDevice>();

    void Awake()
    {
        Instance = this;
        ControlDirection = 0;
        AddInputDevice(new KeyboardInputDeviceImpl());
    }

    void Update()
    {
        var direction = ComputeDirection();
        // Holding left keeps -1 and raises nothing. Releasing gives 0 and raises the event with 0.
        if (ControlDirection == direction)
            return;
        ControlDirection = direction;
        if (OnControlDirectionChanged != null)
            OnControlDirectionChanged(direction);
    }

    public void AddInputDevice(IInputDevice device)
    {
        inputDevices_.Add(device);
    }

    int ComputeDirection()
    {
        for (var i = 0; i < inputDevices_.Count; ++i)
        {
            var ret = inputDevices_[i].GetControlDirection();
            if (ret != 0)
                return ret;
        }
        return 0;
    }
}
