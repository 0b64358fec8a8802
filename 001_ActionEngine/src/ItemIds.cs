/*
 * String IDs for the item kinds jewel, cube, jump, vjump and teleport.
 */
using UnityEngine;

public static class ItemIds 
{
    public const string ITEM_JEWEL = "jewel";
    public const string ITEM_CUBE = "cube";
    public const string ITEM_JUMP = "jump";
    public const string ITEM_VJUMP = "vjump";
    public const string ITEM_TELEPORT = "teleport";
}
