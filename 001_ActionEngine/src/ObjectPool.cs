using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps unused instances of prefabs to hand out again instead of making new ones. A type is the
/// name of one of objectPrefabs; instances are named after their type, and pooled ones wait
/// inactive under the pool. The last pool to wake is the Default one.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public GameObject[] objectPrefabs = new GameObject[0];

    private readonly Dictionary<string, Stack<GameObject>> pooled_ = new Dictionary<string, Stack<GameObject>>();

    public static ObjectPool Default { get; private set; }

    private void Awake()
    {
        Default = this;
    }

    private void OnDestroy()
    {
        if (Default == this)
        {
            Default = null;
        }
    }

    /// <summary>
    /// A pooled instance of objectType, or a new one from its prefab; it comes out of the pool
    /// with no parent, active unless activate is false. Null when onlyPooled is set and none is
    /// pooled, or when there is no prefab of that name.
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled = false, bool activate = true)
    {
        Stack<GameObject> stack;
        if (pooled_.TryGetValue(objectType, out stack))
        {
            while (stack.Count > 0)
            {
                var pooled = stack.Pop();
                // An instance destroyed while pooled is skipped.
                if (pooled == null)
                {
                    continue;
                }
                pooled.transform.SetParent(null, false);
                pooled.SetActive(activate);
                return pooled;
            }
        }

        if (onlyPooled)
        {
            return null;
        }

        var prefab = FindPrefab(objectType);
        if (prefab == null)
        {
            return null;
        }

        var created = Instantiate(prefab);
        created.name = objectType;
        created.SetActive(activate);
        return created;
    }

    /// <summary>
    /// Takes obj back: it is made inactive and kept under the pool for its type (its name).
    /// </summary>
    public void PoolObject(GameObject obj)
    {
        Stack<GameObject> stack;
        if (!pooled_.TryGetValue(obj.name, out stack))
        {
            stack = new Stack<GameObject>();
            pooled_.Add(obj.name, stack);
        }
        if (stack.Contains(obj))
        {
            return;
        }

        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
        stack.Push(obj);
    }

    private GameObject FindPrefab(string objectType)
    {
        for (int i = 0; i < objectPrefabs.Length; ++i)
        {
            if (objectPrefabs[i] != null && objectPrefabs[i].name == objectType)
            {
                return objectPrefabs[i];
            }
        }
        return null;
    }
}
