using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of one source component: pooled copies wait inactive under the parent.
/// </summary>
public sealed class MonoObjectPool<T> where T : Component
{
    private readonly Transform parent_;
    private readonly T source_;
    private readonly Stack<T> pooled_ = new Stack<T>();

    public MonoObjectPool(Transform parent, T source)
    {
        parent_ = parent;
        source_ = source;
    }

    /// <summary>
    /// Makes count copies ahead of time and pools them.
    /// </summary>
    public void CreateObjects(int count)
    {
        for (int i = 0; i < count; ++i)
        {
            PoolObject(Object.Instantiate(source_, parent_));
        }
    }

    /// <summary>
    /// A pooled or new copy, active under parent with a local position of zero, no rotation and
    /// a scale of one.
    /// </summary>
    public T GetObjectWithIdentity(Transform parent)
    {
        T obj = null;
        while (obj == null && pooled_.Count > 0)
        {
            obj = pooled_.Pop();
        }
        if (obj == null)
        {
            obj = Object.Instantiate(source_, parent);
        }

        var tr = obj.transform;
        tr.SetParent(parent, false);
        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;
        obj.gameObject.SetActive(true);
        return obj;
    }

    public void PoolObject(T obj)
    {
        obj.gameObject.SetActive(false);
        obj.transform.SetParent(parent_, false);
        pooled_.Push(obj);
    }
}
