// Stand-in for the Unity engine (UnityEngine.Screen, Resolution, SleepTimeout): a screen size that the host sets; nothing is shown.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        const int DefaultWidth = 1280;
        const int DefaultHeight = 720;

        static Resolution native_ = new Resolution { width = DefaultWidth, height = DefaultHeight };

        public static int width { get; private set; } = DefaultWidth;

        public static int height { get; private set; } = DefaultHeight;

        /// <summary>The device's dots per inch; the host may change it.</summary>
        public static float dpi { get; set; } = 160f;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's own resolution (SetResolution changes only width and height).</summary>
        public static Resolution currentResolution
        {
            get { return native_; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(native_.width, native_.height, true);
        }
    }
}
