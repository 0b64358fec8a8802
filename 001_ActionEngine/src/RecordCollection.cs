/*
 * Keeps member records in a dictionary and serializes them as an object keyed by each key's
 * ToString. Loading parses keys back with ParseKey and loads into existing or newly created
 * members in place; members missing from the source are kept, never removed.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Records kept by key. A change of any member record is a change of the collection, so its
/// listeners hear of it.
/// </summary>
public abstract class RecordCollection<TKey, T> : RecordBase, IEnumerable<KeyValuePair<TKey, T>> where T : Record, new()
{
    readonly Dictionary<TKey, T> records_ = new Dictionary<TKey, T>();

    public T GetOrCreate(TKey key)
    {
        T record;
        if (!records_.TryGetValue(key, out record))
        {
            // Members made by code or by a load all come through here, so each one is hooked to
            // MarkDirty exactly once.
            record = new T();
            record.Listen(MarkDirty);
            records_.Add(key, record);
        }
        return record;
    }

    public IEnumerator<KeyValuePair<TKey, T>> GetEnumerator()
    {
        return records_.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override System.DateTime LastModifiedUtc
    {
        get
        {
            var latest = base.LastModifiedUtc;
            foreach (var record in records_.Values)
            {
                if (record.LastModifiedUtc > latest)
                {
                    latest = record.LastModifiedUtc;
                }
            }
            return latest;
        }
    }

    /// <summary>
    /// Must invert the ToString used by DumpValue, or keys change on reload.
    /// </summary>
    protected abstract TKey ParseKey(string key);

    internal override object DumpValue()
    {
        var dic = new Dictionary<string, object>();
        foreach (var pair in records_)
        {
            dic[pair.Key.ToString()] = pair.Value.Dump();
        }
        return dic;
    }

    internal override void LoadValue(object source)
    {
        var dic = source as Dictionary<string, object>;
        if (dic == null)
        {
            return;
        }
        foreach (var pair in dic)
        {
            // A value that is not a dictionary still creates the member, which then loads nothing.
            GetOrCreate(ParseKey(pair.Key)).LoadOverwrite(pair.Value as Dictionary<string, object>);
        }
    }
}
