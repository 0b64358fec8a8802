// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.Reward): what a watched rewarded video grants.
using System;

namespace GoogleMobileAds.Api
{
    public sealed class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }
}
