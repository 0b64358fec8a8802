/*
 * Turns the A or left arrow keys into -1 and the D or right arrow keys into +1. Pressing both
 * sides cancels to 0, and keys are ignored while the debug window is active.
 */
using UnityEngine;
using Backpack;

public sealed class KeyboardInputDeviceImpl : IInputDevice
{
    public int GetControlDirection()
    {
        if (DebugWindow.IsActive)
            return 0;
        var direction = 0;
        
        //向左
        if (EvledorInput.GetKey(KeyCode.A) || EvledorInput.GetKey(KeyCode.LeftArrow))
        {
            direction += -1;
        }
        
        //向右
        if (EvledorInput.GetKey(KeyCode.D) || EvledorInput.GetKey(KeyCode.RightArrow))
        {
            direction += 1;
        }
        return direction;
    }
}
