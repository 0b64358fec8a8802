using System;
using System.Collections.Generic;

/// <summary>
/// A piece of player or rule state that tells its listeners when it changes. MarkDirty stamps the
/// change time and notifies; listeners may take no argument or the changed record.
/// </summary>
public abstract class RecordBase
{
    readonly List<Action> listeners_ = new List<Action>();
    readonly List<Action<RecordBase>> recordListeners_ = new List<Action<RecordBase>>();
    DateTime modifiedUtc_ = DateTime.MinValue;

    /// <summary>
    /// The latest change of this record or of any record it holds.
    /// </summary>
    public virtual DateTime LastModifiedUtc
    {
        get { return modifiedUtc_; }
        protected set { modifiedUtc_ = value; }
    }

    public void Listen(Action listener)
    {
        listeners_.Add(listener);
    }

    public void Listen(Action<RecordBase> listener)
    {
        recordListeners_.Add(listener);
    }

    public void Unlisten(Action listener)
    {
        listeners_.Remove(listener);
    }

    public void Unlisten(Action<RecordBase> listener)
    {
        recordListeners_.Remove(listener);
    }

    public void MarkDirty()
    {
        modifiedUtc_ = DateTime.UtcNow;
        // Copies, so a listener may unlisten itself while being notified.
        foreach (var listener in listeners_.ToArray())
        {
            listener();
        }
        foreach (var listener in recordListeners_.ToArray())
        {
            listener(this);
        }
    }

    internal abstract object DumpValue();

    internal abstract void LoadValue(object source);
}
