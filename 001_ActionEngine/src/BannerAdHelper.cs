/*
 * Wraps a single banner at the top of the screen. Initialize creates it, starts loading with a
 * request from AdRequestManager and hides it right away, and Show and Hide toggle it afterwards.
 */
using System;
using GoogleMobileAds.Api;

public sealed class BannerAdHelper
{
    BannerView adInst_;

    public void Initialize(AdRequestManager requestManager, string adUnitId)
    {
        if (adUnitId.HasValue() == false)
        {
            throw new Exception("adUnitId must be a meaningful id");
        }

        adInst_ = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
        adInst_.LoadAd(requestManager.MakeRequest());
        adInst_.Hide();
    }

    public void Show()
    {
        adInst_.Show();
    }

    public void Hide()
    {
        adInst_.Hide();
    }
}
