// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdFailedToLoadEventArgs): why an ad did not load; the stand-in's ads always load, so it carries nothing.
using System;

namespace GoogleMobileAds.Api
{
    public sealed class AdFailedToLoadEventArgs : EventArgs
    {
    }
}
