// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdFailedToLoadEventArgs): why an ad did not load.
using System;

namespace GoogleMobileAds.Api
{
    public sealed class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }
}
