/*
 * Tracks collected cookies for a map. OnInitialize sums the score of every CookieFlatObjectBase
 * found, cubes included. Collect adds a cookie's score to CurrentScore at most once and then
 * notifies listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CookieFlatObjectManager : MapObjectManagerBase, ICookieScoreManager
{
    public CookieFlatObjectBase[] CookieObjects { get; private set; }
    readonly HashSet<CookieFlatObjectBase> collectedObjects_ = new HashSet<CookieFlatObjectBase>();

    public int CurrentScore { get; private set; }
    public int TotalScore { get; private set; }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        CookieObjects = Parent.FindMapObjects<CookieFlatObjectBase>();
        for (int i = 0; i < CookieObjects.Length; ++i)
        {
            // Example: cookies scored 2, 2 and 1 give TotalScore 5.
            TotalScore += this.CookieObjects[i].score;
        }
    }

    public void Collect(CookieFlatObjectBase cookie)
    {
        this._Collect(cookie, cookie.score);
    }

    void _Collect(CookieFlatObjectBase obj, int score)
    {
        // Duplicates return here, so no cookie is counted twice.
        if (collectedObjects_.Contains(obj))
            return;

        collectedObjects_.Add(obj);
        CurrentScore += score;
        NotifyChange();
    }
}
