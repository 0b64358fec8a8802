/*
 * Base for map-level managers that bind to a scene and map and let listeners subscribe to a single
 * change event.
 */
using System;

public abstract class MapObjectManagerBase
{
    // Event

    Action onChange_;

    // Properties

    public GameScene GameContext { get; private set; }
    public Map Parent { get; private set; }

    // Lifecycle

    public void _Initialize(GameScene gameContext, Map parent)
    {
        GameContext = gameContext;
        Parent = parent;
        OnInitialize();
    }

    protected virtual void OnInitialize()
    {
    }

    public void Listen(Action listener)
    {
        // Removing before adding keeps one subscription per listener, so listening twice still
        // gives a single call per NotifyChange.
        onChange_ -= listener;
        onChange_ += listener;
    }

    public void Unlisten(Action listener)
    {
        onChange_ -= listener;
    }

    protected void NotifyChange()
    {
        if (onChange_ != null)
            onChange_();
    }

}
