/*
 * An item ID with the count of that mascot item.
 */
using UnityEngine;

public struct PlayerInventoryMascotResult
{
    public string itemId;
    public int count;
}
