using UnityEngine.EventSystems;

/// <summary>
/// Source of the control direction as an int.
/// </summary>
public interface IInputDevice
{
    
    /// <summary>
    /// 조종 방향을 받아옴.
    /// </summary>
    int GetControlDirection();

}
