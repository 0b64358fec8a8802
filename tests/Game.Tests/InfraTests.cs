/*
 * Checks the effects that leave gameplay: analytics lines recorded by GameAnalytics, remote log
 * rows sent to the log server, locale texts, scheduled push notifications, and saved sound
 * settings. Most tests boot fresh, and EnterGameScene also taps through login into the tutorial
 * level. Pausing saves state, so persistence is checked by pausing and then rebooting from
 * GameBoot.DataDir.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppetizerPlugin;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Analytics and play logs, locale, push notifications, sound/BGM settings.
    public class InfraTests
    {
        static string LastRecorded
        {
            // The most recent recorded line; each LogMediator call checked below is read straight
            // after it is made.
            get { return GameAnalytics.Recorded[GameAnalytics.Recorded.Count - 1]; }
        }

        // The new player taps into the first (tutorial) level and the loading screen is gone.
        static void EnterGameScene()
        {
            GameBoot.Start();
            Assert.True(EventSystem.Click("touchScreen"));
            // IsLoading must also be false, so the test starts only after the loading screen is
            // gone; 1200 frames allows for the loader.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && !SceneLoader.IsLoading, 1200));
        }

        [Fact]
        public void Log_events_become_design_progression_and_business_events()
        {
            GameBoot.Start();
            LogMediator.LogEvent("item", "buy", 3);
            // A numeric value is added after category:action, but a dictionary value is left out
            // of the design line.
            Assert.Equal("design item:buy:3", LastRecorded);
            LogMediator.LogEvent("game", "start_game", new Dictionary<string, object> { { "level_id", "1" } });
            Assert.Equal("design game:start_game", LastRecorded);

            // Long strings keep their last 21 characters plus a hash of the whole value.
            LogMediator.LogEvent("map", "open", "abcdefghi" + "jklmnopqrstuvwxyz0123");
            // The value is 30 characters and the last 21 are kept; two values that differ only in
            // their first 9 characters share that tail, so only the hash tells them apart.
            var first = LastRecorded;
            Assert.Matches(@"^design map:open:jklmnopqrstuvwxyz0123\.[0-9A-F]+$", first);
            LogMediator.LogEvent("map", "open", "ABCDEFGHI" + "jklmnopqrstuvwxyz0123");
            Assert.NotEqual(first, LastRecorded);
            LogMediator.LogEvent("map", "open", "short");
            // Short values are kept whole but still get the hash suffix.
            Assert.StartsWith("design map:open:short.", LastRecorded);

            LogMediator.LogProgression(LogMediator.Progression.COMPLETE, "1", 3, "0", 120);
            // Complete joins the three ids with colons and adds the score; with a null third id,
            // the Start line still begins with the first two.
            Assert.Equal("progression Complete 1:3:0 score 120", LastRecorded);
            LogMediator.LogProgression(LogMediator.Progression.START, "1", 3, null, 0);
            Assert.StartsWith("progression Start 1:3:", LastRecorded);

            // A paid purchase is a business event in US cents.
            var iap = GameBoot.Resolve<IapPurchaseManager>();
            // Any jewel product will do, because the expected line is built from that product's
            // own USD price.
            var jewel = iap.ProductIds.First(id => id.StartsWith("jewel_"));
            // Only lines recorded after this point are searched, so an identical earlier line
            // can't satisfy the check.
            var from = GameAnalytics.Recorded.Count;
            UnityEngine.Purchasing.FakeStore.ApproveNextPurchaseForTest();
            iap.ExecutePurchase(jewel).Run();
            var business = "business " + iap.GetProductData(jewel).Price_USD + " USD items:" + jewel + " cart default";
            Assert.True(Frames.RunUntil(() => GameAnalytics.Recorded.Skip(from).Contains(business)));
        }

        [Fact]
        public void Phase_results_carry_the_compressed_play_log_and_are_logged_on_the_main_loop()
        {
            EnterGameScene();
            var from = GameAnalytics.Recorded.Count;
            // Recorded to prove the end_game event is raised on the thread that runs the frames.
            var mainThread = Environment.CurrentManagedThreadId;
            var logged = new List<Tuple<string, Dictionary<string, object>, int>>();
            Action<string, string, object, string> onLog = (c, a, v, l) =>
                logged.Add(Tuple.Create(a, v as Dictionary<string, object>, Environment.CurrentManagedThreadId));
            // The handler is removed in finally, so a failure can't leave it collecting events in
            // later tests.
            LogMediator.OnLogEvent += onLog;
            try
            {
                Input.PressKey(KeyCode.F2);
                // After F2 the test waits up to 120 frames for end_game and expects a failed
                // result for level 1.
                Assert.True(Frames.RunUntil(() => logged.Any(x => x.Item1 == "end_game"), 120));
            }
            finally
            {
                LogMediator.OnLogEvent -= onLog;
            }
            var endGame = logged.First(x => x.Item1 == "end_game");
            Assert.Equal(mainThread, endGame.Item3);
            Assert.Equal("1", endGame.Item2["level_id"]);
            Assert.False((bool)endGame.Item2["success"]);
            // The play log is carried as a compressed Base64 string, and decoding it must give a
            // log list.
            var playLog = InGamePlayLogEncoder.DecodeCompressedBase64String((string)endGame.Item2["ingame_play_logs"]);
            Assert.NotNull(playLog.logs);
            Assert.Contains(logged, x => x.Item1 == "end_phase");
            Assert.Contains(GameAnalytics.Recorded.Skip(from), l => l.StartsWith("progression Fail 1:1:"));
        }

        // The rows that the server stand-in lists for the install, oldest first.
        static List<Dictionary<string, object>> ServerRows(string persistentId)
        {
            // /logs/list returns a JSON object keyed by persistent id; an id the server has never
            // seen gives an empty list instead of an error.
            var list = (Dictionary<string, object>)MiniJSON.Json.Deserialize(new WWW(GameServerFixture.Url + "/logs/list").text);
            object rows;
            return list.TryGetValue(persistentId, out rows) ? ((List<object>)rows).Cast<Dictionary<string, object>>().ToList() : new List<Dictionary<string, object>>();
        }

        // The rows that the device keeps, not yet sent.
        static List<Dictionary<string, object>> KeptRows()
        {
            var repository = new RemoteLogger.FileLogRepository();
            repository.Initialize();
            // int.MaxValue asks for every row still waiting on the device.
            return repository.Fetch(int.MaxValue);
        }

        [Fact]
        public void Log_rows_reach_the_log_server_on_a_scene_load_and_are_cleared()
        {
            EnterGameScene();
            // Rows leave the device once they are sent, so the wait ends when no app row is kept,
            // and the server then holds app start followed by scene load.
            Assert.True(Frames.RunUntil(() => !KeptRows().Any(r => (string)r["category"] == "app")));
            var sent = ServerRows(RemoteLogger.Logger.Instance.PersistentId);
            Assert.Equal(new[] { "app start", "scene load" }, sent.Select(r => r["category"] + " " + r["action"]));
        }

        [Fact]
        public void A_failed_send_keeps_the_rows_for_the_next_start_which_sends_them_numbered_on()
        {
            PlayerLoop.Reset();
            // A new temporary directory and a port with no listener make every send in this first
            // session fail.
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
            Host.Boot.Start(dir, "http://127.0.0.1:" + GameServerFixture.FreePort());
            // Sixty frames with no exit condition give the logger time to try the send and fail.
            Frames.RunUntil(() => false, 60);
            var id = RemoteLogger.Logger.Instance.PersistentId;
            PlayerLoop.SendApplicationPause(false);
            Frames.RunUntil(() => false, 60);
            Assert.Contains(KeptRows(), r => (string)r["action"] == "start");

            // Booting from the same directory keeps the persistent id, and the resume from pause
            // then sends to the running server.
            GameBoot.Start(dir);
            Assert.Equal(id, RemoteLogger.Logger.Instance.PersistentId);
            PlayerLoop.SendApplicationPause(false);
            Assert.True(Frames.RunUntil(() => ServerRows(id).Count > 0));
            var sent = ServerRows(id);
            // Rows from both sessions arrive numbered 1 to N with no gap, and two distinct session
            // ids show that both sessions' rows were sent.
            Assert.Equal(Enumerable.Range(1, sent.Count), sent.Select(r => Convert.ToInt32(r["idx"])));
            Assert.Equal(2, sent.Select(r => r["session_id"]).Distinct().Count());
        }

        [Fact]
        public void Stored_language_picks_the_texts_at_boot()
        {
            GameBoot.Start();
            var settings = GameBoot.Resolve<PreferencesManager>().GetPref<SettingsPref>();
            // The setter is not public, so reflection calls it with the language as an int; the
            // pause that follows saves it.
            typeof(PreferenceBase).GetMethod("SetDataValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .MakeGenericMethod(typeof(int)).Invoke(settings, new object[] { "language", (int)LocaleLang.LANG_KOREAN });
            PlayerLoop.SendApplicationPause(true);

            // The reboot reads the saved preference, so the login text and the formatted texts
            // come up in Korean.
            GameBoot.Start(GameBoot.DataDir);
            try
            {
                Assert.Equal(LocaleLang.LANG_KOREAN, Locale.Instance.GetLang());
                Assert.Equal("터치해서 시작", GameObject.Find("loadStatusText").GetComponent<Text>().text);
                Assert.Equal("레벨 3", Locale.Format("game.title", 3));
                // A key with no text returns the key itself.
                Assert.Equal("no.such.text", Locale.Text("no.such.text"));

                // A popup's fixed label follows a change of language.
                Popup<FreeHeartPopup, DefaultPopupProp>.Create().Open();
                var text = PopupSystem.Default.TopPopup.transform.Find("getButton/text").GetComponent<Text>();
                Assert.Equal("무료로 채우기", text.text);
                // Changing the language relabels the popup that is already open, without reopening
                // it.
                Locale.Instance.SetLang(LocaleLang.LANG_ENGLISH);
                Assert.Equal("Refill for free", text.text);
            }
            finally
            {
                // English is restored in finally so the language does not carry into other tests.
                Locale.Instance.SetLang(LocaleLang.LANG_ENGLISH);
            }
        }

        [Fact]
        public void Pausing_schedules_retention_and_heart_notifications()
        {
            GameBoot.Start();
            var hearts = GameBoot.Player.GetService<PlayerHeartService>();
            hearts.ConsumeHeart(2);
            // Read before the pause so the heart_full push can be compared with this exact time.
            var full = hearts.GetNextFullChargeTime_utc().Value;
            var gifts = GameBoot.Player.GetService<PlayerGiftService>();
            gifts.GetFreeGift();
            PlayerLoop.SendApplicationPause(true);

            var pushes = NotificationServicesCompat.ScheduledNotifications;
            // The pause schedules these in this order: two retention reminders, the free gift at
            // its next gift time, and heart_full at full charge.
            Assert.Equal(new[] { "retention_0", "retention_1", "free_gift", "heart_full" }, pushes.Select(p => p.id));
            Assert.Equal(gifts.GetNextGiftTimeUtc(), pushes.First(p => p.id == "free_gift").fireDate_utc);
            var week = pushes.First(p => p.id == "retention_1");
            Assert.Equal(LocalNotificationCompat.CalendarUnit.week, week.repeatInterval);
            // retention_1 repeats weekly, and its first fire is about 7 days away.
            Assert.InRange((week.fireDate_utc - DateTime.UtcNow).TotalDays, 6.99, 7.0);
            Assert.Equal(full, pushes.First(p => p.id == "heart_full").fireDate_utc);
            Assert.Equal(Locale.Text("push.title"), week.title);

            // Free hearts for 5 hours: no full-charge push, one reminder an hour before the end.
            hearts.IncreaseFreeHeartHours(5);
            // Another pause replaces the schedule rather than adding to it, since retention_0
            // appears once; with 5 free hours, heart_expire_2 is scheduled and heart_expire_1 and
            // heart_full are not.
            PlayerLoop.SendApplicationPause(true);
            var ids = NotificationServicesCompat.ScheduledNotifications.Select(p => p.id).ToList();
            Assert.Equal(1, ids.Count(id => id == "retention_0"));
            Assert.DoesNotContain("heart_full", ids);
            Assert.DoesNotContain("heart_expire_1", ids);
            Assert.Contains("heart_expire_2", ids);

            // Standing at an opened gate: a push when its last locker opens by time.
            var game = GameBoot.Player.GetService<PlayerGameService>();
            GameBoot.Player.RootState.game.stayLevel = 7;
            // Opening the gate where the player stands records lastOpenTimeUtc, and gate_open
            // fires 3 hours (10800 s) after it.
            game.OpenGate(LevelId.WorldLevel(7));
            var gate = game.GetGateState(LevelId.WorldLevel(7));
            PlayerLoop.SendApplicationPause(true);
            var open = NotificationServicesCompat.ScheduledNotifications.First(p => p.id == "gate_open");
            Assert.Equal(gate.lastOpenTimeUtc.AddSeconds(3 * 3600), open.fireDate_utc);

            // The next start clears them until the next pause.
            GameBoot.Start(GameBoot.DataDir);
            Assert.Empty(NotificationServicesCompat.ScheduledNotifications);
        }

        [Fact]
        public void Pause_menu_toggles_mute_sounds_and_music_and_are_kept()
        {
            EnterGameScene();
            Input.PressKey(KeyCode.Escape);
            // One frame lets the menu popup open after Escape.
            PlayerLoop.RunFrame();
            var menu = PopupSystem.Default.TopPopup as GameMenuPopup;
            Assert.NotNull(menu);
            // A looped clip plays before the toggles, so its later silence can only come from the
            // sound toggle.
            var sound = SoundPlayer.PlayAndGetSource("Claps", loop: true);
            Assert.True(sound.IsPlaying);
            sound.Stop();

            Assert.True(EventSystem.Click(menu.transform.Find("soundToggle").gameObject));
            Assert.True(EventSystem.Click(menu.transform.Find("bgmToggle").gameObject));
            PlayerLoop.RunFrame();
            Assert.False(SoundPlayer.PlayAndGetSource("Claps", loop: true).IsPlaying);
            Assert.True(BGMPlayer.instance.GetComponent<AudioSource>().mute);

            // Pausing saves the muted settings, and the reboot must read both back and mute the
            // BGM source again.
            PlayerLoop.SendApplicationPause(true);
            GameBoot.Start(GameBoot.DataDir);
            var settings = GameBoot.Resolve<PreferencesManager>().GetPref<SettingsPref>();
            Assert.False(settings.PlaySound);
            Assert.False(settings.PlayBgm);
            Assert.True(BGMPlayer.instance.GetComponent<AudioSource>().mute);
        }
    }
}
