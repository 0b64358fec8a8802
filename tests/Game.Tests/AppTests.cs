/*
 * Boots the game inside the test process and drives it through PlayerLoop frames, simulated clicks
 * and key presses, then checks the fake platform services, scene loading, local and cloud saves,
 * popups, quitting and the crash screen. Most tests use GameBoot.Start; the Boot helper starts a
 * given data directory and waits for its own condition, since a login with a cloud save stops at a
 * popup. Directories made by NewDir act as separate installs sharing the cloud slot file copied
 * into them. Analytics events are compared only from a count noted before the action.
 */
using System;
using System.IO;
using System.Linq;
using DG.Tweening;
using GameAnalyticsSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Services of GameManager.Awake, the scene loading screen, login/title (the NOT_COMPATIBLE_VERSION
    // path is in SocialTests), cloud save, back key, quit and crash screen.
    public class AppTests
    {
        // GameBoot.Start with its own end condition (the login may wait on a popup).
        static void Boot(string dir, Func<bool> until)
        {
            // Clears the frame loop, every tween and the fake store before booting, so nothing
            // from an earlier test runs into this boot; the 900-frame cap fails the test if until
            // never holds.
            PlayerLoop.Reset();
            DOTween.KillAll();
            UnityEngine.Purchasing.FakeStore.ResetForTest();
            Host.Boot.Start(dir, GameServerFixture.Url);
            Assert.True(Frames.RunUntil(until, 900));
        }

        static bool TapEnabled()
        {
            var go = GameObject.Find("touchScreen");
            // Tapping is possible only once LoginScene is current and its touchScreen button is
            // interactable; the tests treat this as the sign that login has finished.
            return GameBoot.Scene == "LoginScene" && go != null && go.GetComponent<EvledorButton>().interactable;
        }

        static string NewDir()
        {
            // A fresh, uniquely named temp directory each call, so every boot there starts with no
            // local data.
            return Path.Combine(Path.GetTempPath(), "t1-" + Guid.NewGuid().ToString("N"));
        }

        static T Top<T>(PopupSystem system) where T : PopupBase
        {
            // The as cast gives null when the top popup is of another type or there is none, which
            // lets Boot wait on it as a condition.
            return system.TopPopup as T;
        }

        // A tap on a button of the popup on top of the system.
        static void Tap(PopupSystem system, string button)
        {
            Assert.True(EventSystem.Click(system.TopPopup.transform.Find(button).gameObject));
            // One frame after the click lets the popup react before the next assertion.
            PlayerLoop.RunFrame();
        }

        static string Text(Component root, string path)
        {
            return root.transform.Find(path).GetComponent<Text>().text;
        }

        // What analytics got from the given count on (the record lives across tests).
        static string[] Since(int from)
        {
            return GameAnalytics.Recorded.Skip(from).ToArray();
        }

        // Escape pressed and let go.
        static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            PlayerLoop.RunFrames(2);
        }

        [Fact]
        public void Boot_sets_up_platform_services_and_downscales_high_dpi_screens()
        {
            // The high dpi is set before the boot so that the downscale is applied, and the
            // finally restores 160 so later boots run at normal density.
            Screen.dpi = 320f;
            // Starting from SystemSetting makes the NeverSleep check prove that the boot changed
            // it.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            var from = GameAnalytics.Recorded.Count;
            try
            {
                GameBoot.Start();
            }
            finally
            {
                Screen.dpi = 160f;
            }
            Assert.Equal(960, Screen.width);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Assert.Equal("social", OneSignal.Tags["game_type"]);
            Assert.Equal("social", GameAnalytics.CustomDimension01);
            Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
            Assert.NotNull(SoundPlayer.playPredicate);
            Assert.Equal(LocaleLang.LANG_ENGLISH, Locale.Instance.GetLang());
            Assert.Contains("design app:start", Since(from));
        }

        [Fact]
        public void Loading_a_scene_shows_a_tip_and_the_banner_saves_and_logs_and_premium_hides_the_banner()
        {
            GameBoot.Start();
            GameBoot.Player.RootState.game.playingTutorial = false;
            var file = Path.Combine(GameBoot.DataDir, "saved_game");
            // With the save deleted first, File.Exists after the load proves that the scene change
            // wrote it.
            File.Delete(file);
            // The banner is taken from BannerAdHelper's private adInst_ field by reflection, so
            // its IsShown can be checked directly.
            var banner = (BannerView)typeof(BannerAdHelper).GetField("adInst_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(GameBoot.Resolve<BannerAdHelper>());

            var from = GameAnalytics.Recorded.Count;
            Assert.True(EventSystem.Click("touchScreen"));
            PlayerLoop.RunFrame();
            var display = GameObject.Find("SceneLoaderDisplay");
            Assert.NotNull(display);
            var tips = Locale.Instance.GetIds("tips").Select(id => Locale.Text("tips." + id));
            Assert.Contains(Text(display.transform, "tipText"), tips);
            Assert.True(banner.IsShown);
            // A second load while one runs is dropped.
            SceneLoader.Load("GameScene");

            // Waiting for both the scene name and IsLoading turning false makes sure the loader
            // has ended and not just switched scenes; 30 more frames let the display and banner go
            // away.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene" && !SceneLoader.IsLoading, 1200));
            Frames.RunUntil(() => false, 30);
            Assert.Equal("WorldMapScene", SceneLoader.CurrentScene);
            Assert.True(File.Exists(file));
            Assert.Contains(Since(from), l => l.StartsWith("design scene:load:WorldMapScene."));
            Assert.Contains(Since(from), l => l.StartsWith("design scene:loaded:WorldMapScene."));
            Assert.False(banner.IsShown);
            Assert.Null(GameObject.Find("SceneLoaderDisplay"));
            // The save on leaving the login scene stays local; later ones go to the cloud too.
            var slot = Path.Combine(GameBoot.DataDir, "PlayGamesSavedGames", "data.bin");
            Assert.False(File.Exists(slot));

            // A premium player sees no banner while loading.
            UnityEngine.Purchasing.FakeStore.ApproveNextPurchaseForTest();
            // The fake store approves the next purchase, so premium_upgrade succeeds; RunUntil
            // then waits for PremiumChecker to notice.
            GameBoot.Resolve<IapPurchaseManager>().ExecutePurchase("premium_upgrade").Run();
            Assert.True(Frames.RunUntil(() => GameBoot.Resolve<PremiumChecker>().IsPremiumVersion));
            SceneLoader.Reload();
            PlayerLoop.RunFrame();
            // Checking right after one frame, while the load is still running, shows the banner
            // stays hidden during the load and is not only hidden after it.
            Assert.True(SceneLoader.IsLoading);
            Assert.False(banner.IsShown);
            Assert.True(Frames.RunUntil(() => !SceneLoader.IsLoading, 1200));
            // This later save reaches the cloud slot, which was still absent after the first load.
            Assert.True(File.Exists(slot));
        }

        [Fact]
        public void New_player_gets_defaults_and_a_returning_player_is_charged_and_taps_into_the_world_map()
        {
            GameBoot.Start();
            var state = GameBoot.Player.RootState;
            Assert.Equal(state.heart.maxCount, state.heart.fillCount);
            Assert.Equal("max", state.activeMascotId);
            Assert.True(GameBoot.Player.GetService<PlayerInventoryService>().IsOwnedMascot_Unsafe("max"));
            Assert.True(GameBoot.Player.GetService<PlayerGameService>().IsPlayingTutorial);
            Assert.Equal("StageSelection", BGMPlayer.instance.PlayingBGMName);

            // Back next day with no hearts, past the tutorial: hearts refill, progress stays.
            state.heart.fillCount = 0;
            // Zero hearts and a last use a day ago; the restart must refill to maxCount while
            // keeping stayLevel 4.
            state.heart.lastUsedTimeUtc = DateTime.UtcNow.AddDays(-1);
            state.game.playingTutorial = false;
            state.game.stayLevel = 4;
            state.MarkDirty();
            // The pause is sent so the dirty state is saved before GameBoot.Start reopens the same
            // DataDir.
            PlayerLoop.SendApplicationPause(true);
            GameBoot.Start(GameBoot.DataDir);
            state = GameBoot.Player.RootState;
            Assert.Equal(state.heart.maxCount, state.heart.fillCount);
            Assert.Equal(4, state.game.stayLevel);

            Assert.True(EventSystem.Click("touchScreen"));
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene", 900));
        }

        [Fact]
        public void Cloud_save_from_another_install_is_offered_and_the_own_one_and_a_broken_one_are_not()
        {
            GameBoot.Start();
            var dirA = GameBoot.DataDir;
            var state = GameBoot.Player.RootState;
            state.game.stayLevel = 5;
            state.GetItem("jewel").safeCount.Value = 42;
            var slot = Path.Combine(dirA, "PlayGamesSavedGames", "data.bin");
            PlayerLoop.SendApplicationPause(true);
            // The pause saved only locally, so the slot file is still absent until SaveToCloud
            // writes it below.
            Assert.False(File.Exists(slot));
            // Built like the popup's text, in local time to the minute, so it can be compared as a
            // string.
            var modified = state.LastModifiedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            var saved = false;
            GameBoot.Player.SyncManager.SaveToCloud().Then(() => { saved = true; }).Run();
            // The chain completes within Run, so saved is already true here.
            Assert.True(saved);
            PlayerLoop.SendApplicationPause(true);

            // Own install: nothing offered.
            GameBoot.Start(dirA);
            // The same directory that wrote the cloud save boots straight to an enabled tap, and
            // no sync data is loaded.
            Assert.True(TapEnabled());
            Assert.Null(GameBoot.Player.SyncManager.LoadedSyncData);

            // Each pass copies the cloud slot into a new install: picking the cloud keeps
            // stayLevel 5, picking local keeps the new install's 1, and both choices must stick on
            // the next start.
            foreach (var pickCloud in new[] { true, false })
            {
                var dir = NewDir();
                Directory.CreateDirectory(Path.Combine(dir, "PlayGamesSavedGames"));
                File.Copy(slot, Path.Combine(dir, "PlayGamesSavedGames", "data.bin"));
                Boot(dir, () => Top<CloudSavePopup>(PopupSystems.Overlay) != null);
                var popup = Top<CloudSavePopup>(PopupSystems.Overlay);
                Assert.Equal(modified, Text(popup, "cloudDateText"));
                // The popup shows the level one below stayLevel: 4 for the saved stayLevel 5, and
                // 0 for the new install's 1.
                Assert.Equal("4", Text(popup, "cloudLevelText"));
                Assert.Equal("42", Text(popup, "cloudJewelText"));
                Assert.Equal("0", Text(popup, "localLevelText"));
                Back();
                // The back key must not close this popup; it is still the same popup on top.
                Assert.Same(popup, PopupSystems.Overlay.TopPopup);

                Tap(PopupSystems.Overlay, pickCloud ? "cloudButton" : "localButton");
                Tap(PopupSystems.Overlay, "okButton");
                // A MessagePopup on the default system confirms the choice, and by then stayLevel
                // already holds the chosen data.
                Assert.True(Frames.RunUntil(() => Top<MessagePopup>(PopupSystem.Default) != null));
                Assert.Equal(pickCloud ? 5 : 1, GameBoot.Player.RootState.game.stayLevel);
                Tap(PopupSystem.Default, "okButton");
                Assert.True(Frames.RunUntil(TapEnabled));
                // The choice went up to the cloud: the next start asks no more.
                PlayerLoop.SendApplicationPause(true);
                GameBoot.Start(dir);
                Assert.True(TapEnabled());
                Assert.Equal(pickCloud ? 5 : 1, GameBoot.Player.RootState.game.stayLevel);
            }

            // An unreadable cloud save rejects the load; the login goes on with the local data.
            var broken = NewDir();
            Directory.CreateDirectory(Path.Combine(broken, "PlayGamesSavedGames"));
            // Plain text in the slot file cannot be read as a save.
            File.WriteAllText(Path.Combine(broken, "PlayGamesSavedGames", "data.bin"), "not a save");
            GameBoot.Start(broken);
            Assert.True(TapEnabled());
            object error = null;
            GameBoot.Player.SyncManager.LoadFromCloud().Catch(e => { error = e; }).Run();
            // The rejection carries a string as its error, not an exception.
            Assert.Equal("Failed to deserialize file", error);
            // The crash screen stays hidden, since a failed cloud load is a handled error and not
            // a crash.
            Assert.False(GameObject.Find("ExceptionScreen").transform.Find("screenObject").gameObject.activeSelf);
        }

        [Fact]
        public void The_back_key_quits_once_confirmed_and_errors_show_the_crash_screen()
        {
            // (The back key's popup order is in PopupTests.)
            GameBoot.Start();
            Back();
            // The back key opens a confirmation; cancel leaves QuitRequested false, and a second
            // back confirmed with ok sets it.
            Tap(PopupSystem.Default, "cancelButton");
            Assert.False(PlayerLoop.QuitRequested);
            Back();
            Tap(PopupSystem.Default, "okButton");
            Assert.True(PlayerLoop.QuitRequested);

            // A job's exception comes back to the main loop; the first one stays on the crash
            // screen and is logged.
            var screen = GameObject.Find("ExceptionScreen").transform;
            var from = GameAnalytics.Recorded.Count;
            // Thrown on the job thread, the exception must reach the main loop within 60 frames
            // and show the crash screen.
            PuppyJobQueue.JobQueue.RunOnJobThread(() => { throw new InvalidOperationException("first failure"); });
            Assert.True(Frames.RunUntil(() => screen.Find("screenObject").gameObject.activeSelf, 60));
            // A second exception once the screen is up must not replace the stack trace of the
            // first one.
            PuppyJobQueue.JobQueue.RunOnMainThread(() => { throw new InvalidOperationException("second failure"); });
            PlayerLoop.RunFrame();
            Assert.Contains("first failure", Text(screen, "stacktraceText"));
            Assert.Contains(Since(from), l => l.StartsWith("design app:error:"));
        }
    }
}
