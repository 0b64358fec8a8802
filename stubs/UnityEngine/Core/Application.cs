// Stand-in for the Unity engine (UnityEngine.Application): a plain Android player; persistentDataPath is a folder the host sets.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static string persistentDataPath_;

        public static event LogCallback logMessageReceived;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>The game's version (Unity: the bundle version); the host may change it.</summary>
        public static string version { get; set; } = "1.0.0";

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                if (persistentDataPath_ == null)
                {
                    persistentDataPath_ = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                Directory.CreateDirectory(persistentDataPath_);
                return persistentDataPath_;
            }
        }

        /// <summary>Host side: the folder for persistentDataPath (PlayerPrefs and save files live there).</summary>
        public static void SetPersistentDataPath(string path)
        {
            persistentDataPath_ = path;
            PlayerPrefs.Reload();
        }

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        [Obsolete("Application.CaptureScreenshot is obsolete. Use ScreenCapture.CaptureScreenshot instead.")]
        public static void CaptureScreenshot(string filename)
        {
            // Nothing is drawn, so the shot is an empty file.
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
            Console.WriteLine("CaptureScreenshot: " + path);
        }

        // The thread that runs the player loop: as in Unity, logMessageReceived is raised for its logs only.
        internal static int mainThread_ = System.Environment.CurrentManagedThreadId;

        // A new start of the player (PlayerLoop.Reset) forgets the handlers of the previous one.
        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (System.Environment.CurrentManagedThreadId != mainThread_)
            {
                return;
            }
            var handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
