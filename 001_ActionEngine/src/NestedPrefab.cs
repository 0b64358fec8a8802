/*
 * Reports how a nested prefab stands against its source: ERROR when the source is missing, lacks
 * this component, is this object or has no lastModification, DIRTY when the stamps differ, and
 * NORMAL otherwise.
 */
using UnityEngine;


public class NestedPrefab : MonoBehaviour
{
    public string lastModification;
    public GameObject sourceObject;
    public bool overwriteRootName;

    [Header("Load Options")]
    public bool dontApplyRootTransform = true;


    public NestedPrefabState GetState()
    {
        if( sourceObject == null || sourceObject.GetComponent<NestedPrefab>() == null )
        {
            return NestedPrefabState.ERROR;
        }

        if( sourceObject == gameObject )
        {
            return NestedPrefabState.ERROR;
        }

        var nested = sourceObject.GetComponent<NestedPrefab>();
        if( nested == null || nested.lastModification == null )
        {
            return NestedPrefabState.ERROR;
        }

        // Any difference marks DIRTY, not only a newer value.
        if( nested.lastModification.Equals( lastModification ) == false )
        {
            return NestedPrefabState.DIRTY;
        }

        return NestedPrefabState.NORMAL;
    }
}
