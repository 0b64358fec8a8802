/*
 * Listens, unlistens and emits handlers for ISystemEvent listener types.
 */
using System;

public interface ISystemEventManager
{
    void Listen<T>(T listener)
        where T : ISystemEvent;

    void Unlisten<T>(T listener)
        where T : ISystemEvent;

    void Emit<T>(Action<T> handler)
        where T : ISystemEvent;
}
