// Stand-in for Google Mobile Ads (GoogleMobileAds.Api.AdRequest): plain, a request; the stand-in's ads load the same for any device, so test devices are only accepted.
namespace GoogleMobileAds.Api
{
    public sealed class AdRequest
    {
        AdRequest()
        {
        }

        public sealed class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
