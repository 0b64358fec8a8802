/*
 * Stores only a serialized string array, explicitProperties, and has no behavior of its own.
 */
using UnityEngine;

public class NestedPrefabPropertyKeeper : MonoBehaviour
{
    public string[] explicitProperties;
}
