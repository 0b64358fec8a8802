// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdPosition): where a banner sits on screen.
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
    }
}
