// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.Reward): what a watched rewarded video grants; the game grants its own reward, so it carries nothing.
using System;

namespace GoogleMobileAds.Api
{
    public sealed class Reward : EventArgs
    {
    }
}
