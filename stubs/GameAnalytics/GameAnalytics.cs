// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): plain, prints and records what it is given; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static readonly List<string> recorded_ = new List<string>();

        /// <summary>
        /// Every event and setting given so far, one line each, oldest first.
        /// </summary>
        public static IList<string> Recorded
        {
            get { return recorded_.AsReadOnly(); }
        }

        public static string CustomDimension01 { get; private set; }

        public static void SetCustomDimension01(string customDimension)
        {
            CustomDimension01 = customDimension;
            Record("custom dimension 01: " + customDimension);
        }

        internal static void Record(string line)
        {
            recorded_.Add(line);
            Debug.Log("[GameAnalytics] " + line);
        }
    }
}
