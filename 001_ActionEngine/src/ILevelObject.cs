/*
 * Level object contract: pin position, inserting into and relaying out the pin stack, and opening.
 */
using UnityEngine;

public interface ILevelObject
{
    Vector3 GetPinPosition();

    void InsertToPinStack(Transform tr, int index);

    void RelayoutPinStack(bool tween);

    void Open();
}
