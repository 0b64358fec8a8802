using UnityEngine;

/// per umbrella type
public interface ICookieEvent : IEventBase, IGameEvent
{
    /// <summary>
    /// Passes the cookie that was touched.
    /// </summary>
    void OnCookieTouched(CookieFlatObjectBase cookie);
}
