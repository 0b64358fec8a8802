/*
 * An item ID paired with a count.
 */
using UnityEngine;

public struct PortableItem
{
    public string id;
    public int count;
}
