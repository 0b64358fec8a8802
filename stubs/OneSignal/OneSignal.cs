// Stand-in for the OneSignal SDK (OneSignal): plain, prints and records what it is given; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    /// <summary>
    /// Only named by the project (OneSignalPlatform.SetLogLevel); no level is used.
    /// </summary>
    public enum LOG_LEVEL
    {
    }

    static readonly Dictionary<string, string> tags_ = new Dictionary<string, string>();

    /// <summary>
    /// The tags sent so far; a tag sent again keeps its newest value.
    /// </summary>
    public static IDictionary<string, string> Tags
    {
        get { return tags_; }
    }

    /// <summary>
    /// Starts setting up OneSignal for this app id; EndInit() on the returned builder finishes.
    /// </summary>
    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder(appID);
    }

    public static void SendTag(string tagName, string tagValue)
    {
        tags_[tagName] = tagValue;
        Debug.Log("[OneSignal] tag " + tagName + " = " + tagValue);
    }

    public sealed class UnityBuilder
    {
        readonly string appId_;

        internal UnityBuilder(string appId)
        {
            appId_ = appId;
        }

        public void EndInit()
        {
            Debug.Log("[OneSignal] initialized for app " + appId_);
        }
    }
}
