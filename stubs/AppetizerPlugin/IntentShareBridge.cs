// Stand-in for the Appetizer device plugin (AppetizerPlugin.IntentShareBridge): plain, a share prints what it would share.
using UnityEngine;

namespace AppetizerPlugin
{
    public sealed class IntentShareBridge
    {
        static readonly IntentShareBridge instance_ = new IntentShareBridge();

        IntentShareBridge()
        {
        }

        public static IntentShareBridge Instance
        {
            get { return instance_; }
        }

        /// <summary>
        /// Would open the share sheet titled chooserTitle with the image file and the text.
        /// </summary>
        public void Share(string chooserTitle, string imagePath, string text)
        {
            Debug.Log("[Share] " + chooserTitle + ": " + text + (string.IsNullOrEmpty(imagePath) ? string.Empty : " [image " + imagePath + "]"));
        }
    }
}
