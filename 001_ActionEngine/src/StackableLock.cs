/// <summary>
/// A lock that many can hold at once: it stays locked until every hold is released.
/// </summary>
public sealed class StackableLock
{
    private readonly string name_;
    private int count_;

    public StackableLock(string name = null)
    {
        name_ = name;
    }

    public bool IsLocked
    {
        get { return count_ > 0; }
    }

    /// <summary>
    /// tag names the holder, for reading in a debugger; it does not change the lock.
    /// </summary>
    public LockInstance Acquire(string tag = null)
    {
        ++count_;
        return new LockInstance(() => --count_);
    }

    /// <summary>
    /// One hold on all the given locks, released together.
    /// </summary>
    public static LockInstance AcquireMultipleLocks(params StackableLock[] locks)
    {
        var instances = new LockInstance[locks.Length];
        for (int i = 0; i < locks.Length; ++i)
        {
            instances[i] = locks[i].Acquire();
        }

        return new LockInstance(() =>
        {
            for (int i = 0; i < instances.Length; ++i)
            {
                instances[i].Release();
            }
        });
    }

    public override string ToString()
    {
        return (name_ ?? "StackableLock") + " (" + count_ + ")";
    }
}
