/*
 * Shows interstitial ads through a resolved helper and keeps a persistent count of shown ads in
 * MiscPref under one key. Initialize must run before any other call, since it resolves both
 * dependencies the other methods use.
 */
using UnityEngine;


public sealed class FullScreenAdManager
{
    const string VIEW_COUNT_PREF_KEY = "fullscreen_ad_view_count";

    InterstitialAdHelper adHelper_;
    MiscPref miscPref_;


    public FullScreenAdManager()
    {
    }


    public void Initialize()
    {
        adHelper_ = Backpack.Locator.Resolve<InterstitialAdHelper>();
        miscPref_ = Backpack.Locator.Resolve<PreferencesManager>().GetPref<MiscPref>();
    }


    public void ShowAd()
    {
        adHelper_.ShowAd();
        IncreaseViewCount();
    }


    // View Count
    // -------------------------------------------------------------------------
    public int GetViewCount()
    {
        return miscPref_.GetIntValue(VIEW_COUNT_PREF_KEY, 0);
    }


    public void ResetViewCount()
    {
        miscPref_.SetValue(VIEW_COUNT_PREF_KEY, 0);
    }


    void IncreaseViewCount()
    {
        // A missing stored value reads as 0, so the first ad shown stores 1.
        int cnt = GetViewCount();
        miscPref_.SetValue(VIEW_COUNT_PREF_KEY, cnt + 1);
    }
}
