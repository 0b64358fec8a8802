using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the host program does (its objects, scenes and the login scene), on a
    /// fresh save folder, against the game server stand-in.
    /// </summary>
    static class GameBoot
    {
        public static string DataDir { get; private set; }

        public static void Start(string dataDir = null)
        {
            PlayerLoop.Reset();
            // A new start of the app, as a new process: SceneLoader's scene history is static.
            foreach (var name in new[] { "lastParam_", "currentParam_" })
            {
                typeof(SceneLoader).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
            // LogMediator's handlers as well (every boot's GameManager adds its own).
            foreach (var name in new[] { "OnLogEvent", "OnLogProgression", "OnLogTransaction" })
            {
                typeof(LogMediator).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
            DOTween.KillAll();
            UnityEngine.Purchasing.FakeStore.ResetForTest();
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            Host.Boot.Start(DataDir, GameServerFixture.Url);
            // The login is done when the title screen takes the tap.
            Frames.RunUntil(() => Scene == "LoginScene" && TouchScreen != null && TouchScreen.interactable, 900);
        }

        static EvledorButton TouchScreen
        {
            get
            {
                var go = GameObject.Find("touchScreen");
                return go == null ? null : go.GetComponent<EvledorButton>();
            }
        }

        public static string Scene
        {
            get { return SceneManager.GetActiveScene().name; }
        }

        public static T Resolve<T>()
        {
            return Backpack.Locator.Resolve<T>();
        }

        public static PlayerStateManager Player
        {
            get { return Resolve<PlayerStateManager>(); }
        }
    }
}
