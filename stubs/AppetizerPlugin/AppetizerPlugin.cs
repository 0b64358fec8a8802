// Stand-in for the Appetizer device plugin (AppetizerPlugin.AppetizerPlugin): plain, start-up of the plugin; nothing native to start.
using UnityEngine;

namespace AppetizerPlugin
{
    public static class AppetizerPlugin
    {
        /// <summary>
        /// (Spelled as the project calls it.)
        /// </summary>
        public static void Initiailize()
        {
            Debug.Log("[AppetizerPlugin] initialized");
        }
    }
}
