/*
 * Base map object; isFloatingObject is false unless overridden, as the cookies do.
 */
using UnityEngine;

public class FlatObject : MapObject
{
    public virtual bool isFloatingObject { get { return false; } }
}
