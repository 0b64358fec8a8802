using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stack of open popups, with the popup views it has made kept as its children for reuse.
/// Default belongs to the current scene; PopupSystems.Overlay lives across scenes.
/// </summary>
public sealed class PopupSystem : MonoBehaviour
{
    /// <summary>
    /// A popup view is the prefab at this Resources path plus the popup class name when one
    /// exists, else a new object with only the popup component.
    /// </summary>
    internal const string ViewResourcePath = "Popups/";

    /// <summary>
    /// Raised after a popup of any system has opened (it is already counted in PopupCount).
    /// </summary>
    public static event Action OnAnyPopupOpen;

    /// <summary>
    /// Raised after a popup of any system has been dismissed (it is no longer counted).
    /// </summary>
    public static event Action OnAnyPopupDismiss;

    private static readonly List<PopupSystem> instances_ = new List<PopupSystem>();
    private static PopupSystem default_;

    private readonly List<PopupBase> stack_ = new List<PopupBase>();
    private readonly List<PopupBase> views_ = new List<PopupBase>();
    private readonly List<PopupBase> tickViews_ = new List<PopupBase>();

    /// <summary>
    /// The scene's system, made on first use and dropped with the scene.
    /// </summary>
    public static PopupSystem Default
    {
        get
        {
            if (default_ == null)
            {
                default_ = Create("PopupSystem", false);
            }

            return default_;
        }
    }

    /// <summary>
    /// Every live system, in order of creation.
    /// </summary>
    public static List<PopupSystem> Instances
    {
        get
        {
            instances_.RemoveAll(x => x == null);
            return instances_;
        }
    }

    public int PopupCount
    {
        get
        {
            Prune();
            return stack_.Count;
        }
    }

    /// <summary>
    /// The popup opened last and still open, or null.
    /// </summary>
    public PopupBase TopPopup
    {
        get
        {
            Prune();
            return stack_.Count > 0 ? stack_[stack_.Count - 1] : null;
        }
    }

    internal static PopupSystem Create(string name, bool keepAcrossScenes)
    {
        var go = new GameObject(name);
        if (keepAcrossScenes)
        {
            DontDestroyOnLoad(go);
        }

        var system = go.AddComponent<PopupSystem>();
        system.Register();
        return system;
    }

    private void Awake()
    {
        Register();
    }

    private void Register()
    {
        if (!instances_.Contains(this))
        {
            instances_.Add(this);
        }
    }

    private void OnDestroy()
    {
        instances_.Remove(this);
    }

    public bool IsOpenPopupExists()
    {
        return PopupCount > 0;
    }

    /// <summary>
    /// The open popup of type T nearest the top, or null when none is open.
    /// </summary>
    public T FindPopup<T>() where T : PopupBase
    {
        Prune();
        for (var i = stack_.Count - 1; i >= 0; --i)
        {
            var popup = stack_[i] as T;
            if (popup != null)
            {
                return popup;
            }
        }

        return null;
    }

    /// <summary>
    /// The back action: dismisses the top popup if it is dismissable; a popup that is not stays
    /// open and nothing else closes.
    /// </summary>
    public void PopPopup()
    {
        var top = TopPopup;
        if (top != null && top.IsDismissable())
        {
            top.Dismiss();
        }
    }

    /// <summary>
    /// Dismisses every popup open now, top first, dismissable or not. Popups opened by their
    /// dismiss handlers stay open.
    /// </summary>
    public void DismissAll()
    {
        Prune();
        var popups = stack_.ToArray();
        for (var i = popups.Length - 1; i >= 0; --i)
        {
            popups[i].Dismiss();
        }
    }

    /// <summary>
    /// A coroutine that ends on the first frame no popup of this system is open.
    /// </summary>
    public IEnumerator WaitForPopups()
    {
        while (IsOpenPopupExists())
        {
            yield return null;
        }
    }

    internal void Push(PopupBase popup)
    {
        stack_.Remove(popup);
        stack_.Add(popup);
    }

    internal void Remove(PopupBase popup)
    {
        stack_.Remove(popup);
    }

    /// <summary>
    /// A view of type T that shows no prop now, made when there is none.
    /// </summary>
    internal T AcquireView<T>() where T : PopupBase
    {
        views_.RemoveAll(x => x == null);
        for (var i = 0; i < views_.Count; ++i)
        {
            var view = views_[i] as T;
            if (view != null && view.GetType() == typeof(T) && view.IsReusable)
            {
                return view;
            }
        }

        var created = CreateView<T>();
        views_.Add(created);
        return created;
    }

    private T CreateView<T>() where T : PopupBase
    {
        var name = typeof(T).Name;
        var prefab = Resources.Load<GameObject>(ViewResourcePath + name);

        GameObject go;
        if (prefab != null)
        {
            go = Instantiate(prefab);
            go.name = name;
        }
        else
        {
            go = new GameObject(name);
        }

        go.transform.SetParent(transform, false);

        var view = go.GetComponent<T>();
        if (view == null)
        {
            view = go.AddComponent<T>();
        }

        view.EnsureAwake();
        return view;
    }

    private void Update()
    {
        tickViews_.Clear();
        tickViews_.AddRange(views_);
        var delta = Time.unscaledDeltaTime;
        for (var i = 0; i < tickViews_.Count; ++i)
        {
            var view = tickViews_[i];
            if (view != null)
            {
                view.Tick(delta);
            }
        }
    }

    /// <summary>
    /// Drops popups destroyed without being dismissed.
    /// </summary>
    private void Prune()
    {
        stack_.RemoveAll(x => x == null);
    }

    internal static void RaiseAnyPopupOpen()
    {
        if (OnAnyPopupOpen != null)
        {
            OnAnyPopupOpen();
        }
    }

    internal static void RaiseAnyPopupDismiss()
    {
        if (OnAnyPopupDismiss != null)
        {
            OnAnyPopupDismiss();
        }
    }
}
