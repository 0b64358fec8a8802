using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// dotnet run --project host -- [--data DIR] [--server URL] [--fast] [--scene NAME] [--user ID:NAME] [--friend ID:NAME]...
    /// Boots the game, then reads standard input line by line (see README, "Start"). Frames run
    /// at 60 per second of wall-clock time, as on a device, so the server stand-in's answers come
    /// in the game time they would; --fast runs them as fast as it can.
    /// </summary>
    public static class Program
    {
        /// <summary>Frames run after each line (1 s of game time).</summary>
        public const int FramesPerLine = 60;
        /// <summary>Frames run at start, before the first line is read (5 s: the login is done).</summary>
        public const int BootFrames = 300;
        /// <summary>Frames run when standard input ends, before quitting (5 s).</summary>
        public const int FramesAtEnd = 300;

        /// <summary>Frames at 60 per second of wall-clock time (on) or as fast as they go (off,
        /// --fast; a test that calls Execute may turn it off).</summary>
        public static bool RealTime = true;

        public static int Main(string[] args)
        {
            string dataDir = null;
            string serverUrl = Boot.DefaultServerUrl;
            // The Facebook user that signs in and their friends (by default the one local user, no friends).
            var user = new[] { Facebook.Unity.FB.LocalUserId, Facebook.Unity.FB.LocalUserName };
            var friends = new System.Collections.Generic.Dictionary<string, string>();
            string scene = "LoginScene";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else if (args[i] == "--server" && i + 1 < args.Length)
                {
                    serverUrl = args[++i];
                }
                else if (args[i] == "--scene" && i + 1 < args.Length)
                {
                    scene = args[++i];
                }
                else if (args[i] == "--fast")
                {
                    RealTime = false;
                }
                else if ((args[i] == "--user" || args[i] == "--friend") && i + 1 < args.Length && args[i + 1].IndexOf(':') > 0)
                {
                    var idAndName = args[i + 1].Split(new[] { ':' }, 2);
                    if (args[i++] == "--user")
                    {
                        user = idAndName;
                    }
                    else
                    {
                        friends[idAndName[0]] = idAndName[1];
                    }
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data DIR] [--server URL] [--fast] [--scene NAME] [--user ID:NAME] [--friend ID:NAME]...");
                    return 2;
                }
            }
            if (dataDir == null)
            {
                dataDir = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
            }
            Console.WriteLine("[host] data " + Path.GetFullPath(dataDir) + ", server " + serverUrl);
            Facebook.Unity.FB.SetUser(user[0], user[1], friends);

            Boot.Start(Path.GetFullPath(dataDir), serverUrl, scene);
            // Another first scene (--scene) has no login to wait for: one frame brings it up.
            if (!Run(scene == "LoginScene" ? BootFrames : 1))
            {
                return Quit();
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                if (!Execute(line))
                {
                    return Quit();
                }
            }
            Run(FramesAtEnd);
            return Quit();
        }

        /// <summary>One line of input (a host line or a debug-console command), then its frames;
        /// false when the host is to quit.</summary>
        public static bool Execute(string line)
        {
            Console.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case ":quit":
                    return false;
                case ":scene":
                    Console.WriteLine("[host] scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", frame " + Time.frameCount + ", time " + Time.unscaledTime.ToString("0.00") + " s");
                    return true;
                case ":frames":
                    int n;
                    if (!int.TryParse(arg, out n) || n < 0)
                    {
                        Console.WriteLine("[host] :frames N (N >= 0)");
                        return true;
                    }
                    return Run(n);
                case ":key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key))
                    {
                        Console.WriteLine("[host] no key " + arg);
                        return true;
                    }
                    Input.PressKey(key);
                    return Run(FramesPerLine);
                case ":drag":
                    var drag = arg.Split(' ');
                    float dx, dy;
                    if (drag.Length != 3 || !float.TryParse(drag[1], out dx) || !float.TryParse(drag[2], out dy))
                    {
                        Console.WriteLine("[host] :drag NAME DX DY");
                        return true;
                    }
                    if (!EventSystem.Drag(drag[0], new Vector2(dx, dy)))
                    {
                        Console.WriteLine("[host] nothing to drag named " + drag[0]);
                    }
                    return Run(FramesPerLine);
                case ":touch":
                    if (!EventSystem.Click(arg))
                    {
                        Console.WriteLine("[host] nothing to touch named " + arg);
                    }
                    return Run(FramesPerLine);
                case ":tap":
                    var tap = arg.Split(' ');
                    float x, y, z;
                    if (tap.Length != 4 || !float.TryParse(tap[1], out x) || !float.TryParse(tap[2], out y) || !float.TryParse(tap[3], out z)
                        || Camera.main == null)
                    {
                        Console.WriteLine("[host] :tap NAME X Y Z (in a scene with a camera)");
                        return true;
                    }
                    if (!EventSystem.Click(EventSystem.Pick(tap[0]), 0, Camera.main.WorldToScreenPoint(new Vector3(x, y, z))))
                    {
                        Console.WriteLine("[host] nothing to touch named " + tap[0]);
                    }
                    return Run(FramesPerLine);
                case ":show":
                    var go = EventSystem.Pick(arg, true);
                    if (go == null)
                    {
                        Console.WriteLine("[host] nothing named " + arg);
                        return true;
                    }
                    var text = go.GetComponent<Text>();
                    Console.WriteLine("[host] " + arg + ": active " + go.activeInHierarchy + ", position " + go.transform.position
                        + ", scale " + go.transform.lossyScale + (text == null ? "" : ", text \"" + text.text + "\""));
                    return true;
                case ":editmap":
                    var map = arg.Split(' ');
                    int level;
                    if (map.Length != 2 || !int.TryParse(map[1], out level))
                    {
                        Console.WriteLine("[host] :editmap NAME LEVEL");
                        return true;
                    }
                    if (!Boot.PlayEditedMap(map[0], level))
                    {
                        Console.WriteLine("[host] no map " + map[0]);
                    }
                    return Run(FramesPerLine);
                case ":pause":
                case ":resume":
                    PlayerLoop.SendApplicationPause(parts[0] == ":pause");
                    return Run(FramesPerLine);
                default:
                    TypeIntoDebugWindow(line);
                    return Run(FramesPerLine);
            }
        }

        /// <summary>Types the line into the game's debug console (DebugWindow) and submits it.</summary>
        static void TypeIntoDebugWindow(string line)
        {
            var type = Scripts.Find("DebugWindow");
            var window = type.GetProperty("Instance").GetValue(null) as Component;
            if (window == null)
            {
                Console.WriteLine("[host] no debug console in this scene");
                return;
            }
            type.GetMethod("OpenInput").Invoke(window, null);
            var field = Scripts.Get(window, "inputField") as InputField;
            if (field == null || !field.TypeText(line) || !field.PressEnter())
            {
                Console.WriteLine("[host] the debug console takes no input now");
            }
        }

        /// <summary>Runs n frames (paced at 60 per second unless --fast); false once the game has
        /// asked to quit (Application.Quit).</summary>
        static bool Run(int n)
        {
            var clock = Stopwatch.StartNew();
            for (int i = 0; i < n && !PlayerLoop.QuitRequested; i++)
            {
                PlayerLoop.RunFrame();
                if (RealTime)
                {
                    var ahead = (i + 1) * 1000 / 60 - clock.ElapsedMilliseconds;
                    if (ahead > 0)
                    {
                        Thread.Sleep((int)ahead);
                    }
                }
            }
            return !PlayerLoop.QuitRequested;
        }

        static int Quit()
        {
            PlayerLoop.SendApplicationQuit();
            Console.WriteLine("[host] quit");
            return 0;
        }
    }
}
