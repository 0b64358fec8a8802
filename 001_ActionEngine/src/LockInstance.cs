using System;

/// <summary>
/// One hold on one or more StackableLocks. Release lets go of them; releasing again does nothing.
/// </summary>
public sealed class LockInstance
{
    private Action release_;

    public LockInstance(Action release)
    {
        release_ = release;
    }

    public void Release()
    {
        var release = release_;
        release_ = null;
        if (release != null)
        {
            release();
        }
    }
}
