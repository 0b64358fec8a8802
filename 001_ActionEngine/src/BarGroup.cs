using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top bars (profile, jewel, heart, cube, menu). Each bar option is a child object named after
/// it, e.g. "heart_bar_without_buy". The options of the owner that pushed last are shown, plus
/// every kept option; the others are hidden.
/// </summary>
public sealed class BarGroup : MonoBehaviour
{
    private sealed class Entry
    {
        public object owner;
        public string[] options;
    }

    private static BarGroup instance_;

    private readonly List<Entry> entries_ = new List<Entry>();
    private readonly Dictionary<string, int> keepCounts_ = new Dictionary<string, int>();

    /// <summary>
    /// The scene's bar group, made on first use when the scene has none.
    /// </summary>
    public static BarGroup Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = FindObjectOfType<BarGroup>();
                if (instance_ == null)
                {
                    instance_ = new GameObject("BarGroup").AddComponent<BarGroup>();
                }
            }

            return instance_;
        }
    }

    /// <summary>
    /// Shows options (null or empty: no bars) until the owner's options are popped or another
    /// owner pushes; pushing again for the same owner brings it back on top. A destroyed owner's
    /// options no longer count. useTween is accepted for the callers; bars switch at once.
    /// </summary>
    public void PushActiveBars(object owner, string[] options, bool useTween)
    {
        RemoveEntry(owner);
        entries_.Add(new Entry { owner = owner, options = options });
        Refresh();
    }

    /// <summary>
    /// Drops the owner's options, so those pushed before show again.
    /// </summary>
    public void PopActiveBars(object owner)
    {
        if (RemoveEntry(owner))
        {
            Refresh();
        }
    }

    /// <summary>
    /// Pops the owner's options from the current bar group, if there is one; no group is made.
    /// </summary>
    internal static void PopActiveBarsOf(object owner)
    {
        if (instance_ != null)
        {
            instance_.PopActiveBars(owner);
        }
    }

    /// <summary>
    /// Shows the option whatever is on top, until as many Unkeep calls.
    /// </summary>
    public void Keep(string option)
    {
        int count;
        keepCounts_.TryGetValue(option, out count);
        keepCounts_[option] = count + 1;
        Refresh();
    }

    public void Unkeep(string option)
    {
        int count;
        if (!keepCounts_.TryGetValue(option, out count))
        {
            return;
        }

        if (count <= 1)
        {
            keepCounts_.Remove(option);
        }
        else
        {
            keepCounts_[option] = count - 1;
        }

        Refresh();
    }

    private bool RemoveEntry(object owner)
    {
        for (var i = entries_.Count - 1; i >= 0; --i)
        {
            if (ReferenceEquals(entries_[i].owner, owner))
            {
                entries_.RemoveAt(i);
                return true;
            }
        }

        return false;
    }

    private void LateUpdate()
    {
        // Owners destroyed without popping (a scene that ended) drop out here.
        if (entries_.RemoveAll(IsDeadOwner) > 0)
        {
            Refresh();
        }
    }

    private static bool IsDeadOwner(Entry entry)
    {
        var unityOwner = entry.owner as Object;
        return !ReferenceEquals(unityOwner, null) && unityOwner == null;
    }

    private void Refresh()
    {
        entries_.RemoveAll(IsDeadOwner);

        var active = new HashSet<string>(keepCounts_.Keys);
        if (entries_.Count > 0)
        {
            var options = entries_[entries_.Count - 1].options;
            if (options != null)
            {
                active.UnionWith(options);
            }
        }

        for (var i = 0; i < transform.childCount; ++i)
        {
            var child = transform.GetChild(i).gameObject;
            child.SetActive(active.Contains(child.name));
        }
    }
}
