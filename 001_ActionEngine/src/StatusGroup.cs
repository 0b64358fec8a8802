/*
 * Keeps the status displays found under this object and shows, hides or activates them as one
 * group. Initialize must run first, because it collects every IStatusBase among the children,
 * inactive ones included. Show and Hide touch only activated entries, and Activate, Show and Hide
 * do nothing while the group is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manage a set of <c>StatusBase</c> descendents,
/// which occupies the entirely same screen layout.
/// </summary>
/// <remarks>
/// To avoid visibility and event conflicting among hoverings that occupies
/// same screen space.
/// </remarks>
public class StatusGroup : MonoBehaviour
{
    public static StatusGroup Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
    }
    public GameScene GameContext { get; private set; }

    public void Initialize(GameScene gameContext)
    {
        this.GameContext = gameContext;
        GetComponentsInChildren(true, controllers);
    }

    private List<IStatusBase> controllers = new List<IStatusBase>();

    /// <summary>
    /// Returns the first match in child order, or null when none is found or Initialize has not run
    /// yet.
    /// </summary>
    public T Find<T>() where T : class, IStatusBase
    {
        for (int i = 0; i < controllers.Count; i++)
        {
            var rv = controllers[i];
            if (rv is T)
            {
                return rv as T;
            }
        }
        return default(T);
    }

    public T Activate<T>(bool immediately = true) where T : class, IStatusBase
    {
        if (!active_)
        {
            return default(T);
        }
        var rv = Find<T>();
        if (rv == null)
        {
            return default(T);
        }
        // An entry that is already activated is returned without being shown again.
        if (rv.Activated)
        {
            return rv;
        }
        rv.Activate(GameContext);
        if (immediately)
        {
            rv.Show(true, 0f);
        }
        return rv;
    }

    private bool active_ = true;

    public void SetActive(bool active)
    {
        // Hiding comes before the flag is cleared because Hide returns early once the group is
        // inactive; turning the group back on shows nothing by itself.
        if (!active)
        {
            Hide(useTween: false);
        }
        active_ = active;
    }

    public void Show(bool useTween = true)
    {
        if (!active_)
        {
            return;
        }
        var delay = 0f;
        for (int i = 0; i < controllers.Count; i++)
        {
            var rv = controllers[i];
            if (!rv.Activated)
            {
                continue;
            }
            rv.Show(useTween, delay);
            // Staggers the entries half a second apart, so the third activated entry starts at 1.0
            // s.
            delay += 0.5f;
        }
    }

    public void Hide(bool useTween = true)
    {
        if (!active_)
        {
            return;
        }
        for (int i = 0; i < controllers.Count; i++)
        {
            var rv = controllers[i];
            if (!rv.Activated)
            {
                continue;
            }
            rv.Hide(useTween);
        }
    }
}
