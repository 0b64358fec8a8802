using System;
using System.Collections.Generic;

/// <summary>
/// Reuses plain objects: GetObject hands out a released one, or a new one from the factory.
/// Up to capacity released objects are kept; the release hook (e.g. clearing) runs on each
/// released object.
/// </summary>
public sealed class PlainObjectPool<T>
{
    private readonly Func<T> factory_;
    private readonly int capacity_;
    private readonly Stack<T> pooled_;
    private Action<T> releaseHook_;

    public PlainObjectPool(Func<T> factory, int capacity)
    {
        factory_ = factory;
        capacity_ = capacity;
        pooled_ = new Stack<T>(capacity);
    }

    public void SetReleaseHook(Action<T> releaseHook)
    {
        releaseHook_ = releaseHook;
    }

    public T GetObject()
    {
        return pooled_.Count > 0 ? pooled_.Pop() : factory_();
    }

    public void ReleaseObject(T obj)
    {
        if (releaseHook_ != null)
        {
            releaseHook_(obj);
        }
        if (pooled_.Count < capacity_)
        {
            pooled_.Push(obj);
        }
    }
}
