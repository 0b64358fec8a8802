/*
 * Collects test device ids and builds a new ad request on each call, registering every stored id
 * with the builder in the order it was added.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;

public sealed class AdRequestManager
{
  readonly List<string> testDevices_ = new List<string>();

  public void AddTestDevice(string deviceId)
  {
    testDevices_.Add(deviceId);
  }

  public AdRequest MakeRequest()
  {
    AdRequest.Builder builder = new AdRequest.Builder();

    int size = testDevices_.Count;
    for (int i = 0; i < size; i++)
    {
      builder.AddTestDevice(testDevices_[i]);
    }

    return builder.Build();
  }
}
