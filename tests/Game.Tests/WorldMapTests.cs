/*
 * Checks the world map scene against player progress that is set up directly through
 * PlayerGameService debug calls. The static helpers share one pattern: act or load, then advance
 * frames with Frames.RunUntil until the scene or the top popup matches, so each step sees the
 * popups the previous one queued. Tests tap popup children by name and read state from player
 * services resolved off GameBoot. They dismiss popups in the order the map opens them, and several
 * end by checking that no object named screenObject is left.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // World map navigation, gates, friends on the map.
    public class WorldMapTests
    {
        /// <summary>
        /// Resolved on every access, so it follows the player that GameBoot.Start creates in each
        /// test.
        /// </summary>
        static PlayerGameService Game
        {
            get { return GameBoot.Player.GetService<PlayerGameService>(); }
        }

        /// <summary>
        /// Fails if the scene isn't loaded and ready within 900 frames, then advances 120 more
        /// frames so callers start from a settled scene.
        /// </summary>
        internal static void LoadMap(World3DSceneParam param = null)
        {
            SceneLoader.Load("WorldMapScene", param);
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene" && World3DScene.Instance != null && !SceneLoader.IsLoading, 900));
            Frames.RunUntil(() => false, 120);
        }

        /// <summary>
        /// Gives a popup up to 600 frames to reach the top; the RunUntil result is ignored and
        /// Assert.IsType does the failing, returning the popup as T.
        /// </summary>
        internal static T WaitPopup<T>() where T : PopupBase
        {
            Frames.RunUntil(() => PopupSystem.Default.TopPopup is T, 600);
            return Assert.IsType<T>(PopupSystem.Default.TopPopup);
        }

        // A tap on the popup's child of that name (its buttons are named after their fields).
        internal static void Tap(Component popup, string child)
        {
            Transform target = null;
            // Searched again each frame for up to 300 frames, since the child may be created after
            // the popup opens; the assignment inside the lambda keeps the match.
            Frames.RunUntil(() => (target = popup.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == child)) != null, 300);
            Assert.True(EventSystem.Click(target.gameObject));
            // Advances 60 frames so the tap's effects settle before the next step.
            Frames.RunUntil(() => false, 60);
        }


        [Fact]
        public void Map_pins_the_player_at_the_stay_level_and_a_tap_on_an_open_level_offers_it()
        {
            GameBoot.Start();
            Game.__ClearLevels(3, false, false);
            LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(3)));
            var map = World3DScene.Instance.WorldMap;
            // The first world object has a Gray of 0 and the second a Gray of 1.
            Assert.Equal(4, map.WorldObjects.Count);
            Assert.Equal(0f, map.WorldObjects[0].Gray);
            Assert.Equal(1f, map.WorldObjects[1].Gray);

            // First visit after the tutorial: the world intro plays once.
            Assert.True(GameBoot.Player.GetService<PlayerFlagService>().WorldIntroHasPlayed);
            Tap(WaitPopup<MessagePopup>(), "okButton");
            // Back from level 3, the pin goes on to level 4 and offers it.
            var next = WaitPopup<GameStartPopup>();
            Assert.Equal(LevelId.WorldLevel(4), next.Prop.LevelId);
            // The player pin sits under level 4's object.
            Assert.NotNull(map.GetLevelObject(4).GetComponentInChildren<PlayerPin>());
            next.Dismiss();
            // Waits until no popup is left before the map itself is tapped.
            Frames.RunUntil(() => PopupSystem.Default.TopPopup == null, 300);

            // Level 5 lies past the stay level: the tap gets 180 frames to open a popup and none
            // may appear.
            Tap(map.GetLevelObject(5), "display");
            Frames.RunUntil(() => PopupSystem.Default.TopPopup != null, 180);
            Assert.Null(PopupSystem.Default.TopPopup);

            Tap(map.GetLevelObject(2), "display");
            var start = WaitPopup<GameStartPopup>();
            Assert.Equal(LevelId.WorldLevel(2), start.Prop.LevelId);
            Tap(start, "startButton");
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && GameScene.instance != null, 900));
            // The game scene received level 2 from the start popup, not the stay level 4.
            Assert.Equal(2, GameScene.instance.LevelParameters.levelId.level);
            Assert.Null(GameObject.Find("screenObject"));
        }

        [Fact]
        public void Gate_lockers_open_by_time_and_by_a_bought_key_then_the_level_behind_opens()
        {
            GameBoot.Start();
            Game.__ClearLevels(6, false, false);
            // With levels up to 6 cleared, the gate before level 7 is in OPENED progress, yet
            // level 7 can't be started while its lockers are unfinished.
            var gate = Game.GetGateState(LevelId.WorldLevel(7));
            Assert.Equal(GateProgress.OPENED, gate.progress);
            var error = Assert.Throws<StateOperationException>(() => Game.StartLevel(LevelId.WorldLevel(7), PlayerGameService.StartLevelOptions.NONE));
            Assert.Equal(StateOperationError.LEVEL_CLOSED, error.ErrorCode);

            // Back from level 6 two unlock periods and ten minutes later: world 1's achievement is
            // checked, world 2 announced, the pin goes to the gate and its popup opens; two
            // lockers are open, the ten minutes kept.
            var opened = gate.lastOpenTimeUtc = DateTime.UtcNow.AddSeconds(-2 * 3600 - 600);
            // Read before the map loads, to show that the load itself grants the world 1
            // achievement.
            var worldClear = GameBoot.Player.GetService<PlayerAchievementService>().GetState("world_1_clear");
            Assert.False(worldClear.achieved);
            LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(6)));
            var popup = WaitPopup<GatePopup>();
            Assert.True(worldClear.achieved);
            Assert.Equal(2, GameBoot.Player.GetService<PlayerFlagService>().LastAppearWorld);
            Assert.Equal(2, gate.OpenLockerCount);
            Assert.Equal(GateLockerProgress.TIME, gate.GetLockerProgress(1));
            // Two periods of 3600 s opened two lockers, so lastOpenTimeUtc moved forward by
            // exactly 7200 s, from 2 h 10 min ago to 10 min ago; the remaining 600 s count toward
            // the next locker.
            Assert.Equal(opened.AddSeconds(2 * 3600), gate.lastOpenTimeUtc);

            // The key costs 20 jewels: without them the shop is offered and the locker stays closed.
            Tap(popup, "buyButton");
            // The shop offer opens on the overlay popup system, not the default one.
            Tap(PopupSystems.Overlay.TopPopup, "cancelButton");
            Assert.Equal(2, gate.OpenLockerCount);
            var jewel = GameBoot.Player.GetService<PlayerInventoryService>().Jewel;
            // 25 jewels: the key's 20 are taken, leaving 5.
            jewel.safeCount.Value = 25;
            Tap(popup, "buyButton");
            Assert.Equal(5, jewel.safeCount.Value);
            // The third locker is recorded as opened by jewel, which completes the gate.
            Assert.Equal(GateLockerProgress.JEWEL, gate.GetLockerProgress(2));
            Assert.True(gate.IsUnlocked);
            Assert.True(Game.IsOpenOrCompleted(LevelId.WorldLevel(7)));
            // Once the gate is unlocked, buying another locker is refused with GATE_CLOSED.
            error = Assert.Throws<StateOperationException>(() => Game.UnlockLockerByJewel(LevelId.WorldLevel(7)));
            Assert.Equal(StateOperationError.GATE_CLOSED, error.ErrorCode);

            // The map's gate watcher announces the unlock, then offers the level behind the gate.
            popup.Dismiss();
            Tap(WaitPopup<MessagePopup>(), "okButton");
            Assert.Equal(LevelId.WorldLevel(7), WaitPopup<GameStartPopup>().Prop.LevelId);
            Assert.Null(GameObject.Find("screenObject"));
        }

        [Fact]
        public void The_boss_appears_on_the_map_when_its_level_opens_and_dies_once_it_is_cleared()
        {
            GameBoot.Start();
            Game.__ClearLevels(6, false, false);
            // Three periods and five seconds ago, so UpdateGateLockers opens all three lockers by
            // time and levels past the gate can then be cleared.
            Game.GetGateState(LevelId.WorldLevel(7)).lastOpenTimeUtc = DateTime.UtcNow.AddSeconds(-3 * 3600 - 5);
            Game.UpdateGateLockers();
            Game.__ClearLevels(9, false, false);
            var flags = GameBoot.Player.GetService<PlayerFlagService>();
            LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(9)));
            // Level 10 is open on this load, so its boss is recorded as having appeared.
            Assert.Equal(10, flags.LastBossAppearLevel);
            Tap(WaitPopup<CubeLevelResultPopup>(), "okButton"); // levels 4 and 5 were a cube round
            Assert.True(Frames.RunUntil(() => Host.Boot.Popups.Exists(p => p.StartsWith("MessagePopup: The boss appears!")), 900));
            // A value of 0 means no boss death has been recorded yet.
            Assert.Equal(0, flags.LastBossDieLevel);

            Game.__ClearLevels(10, false, false);
            LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(10)));
            // Clearing level 10 records its boss as dead during the map load, before the popup
            // announcing it.
            Assert.Equal(10, flags.LastBossDieLevel);
            Assert.True(Frames.RunUntil(() => Host.Boot.Popups.Exists(p => p.StartsWith("MessagePopup: Boss defeated!")), 900));
            Assert.Null(GameObject.Find("screenObject"));
        }

        [Fact]
        public void Premium_bought_at_a_gate_gives_the_map_without_gates()
        {
            GameBoot.Start();
            Game.__ClearLevels(6, false, false);
            LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, LevelId.WorldLevel(6)));
            // The gate popup's child named button leads to the premium offer.
            Tap(WaitPopup<GatePopup>(), "button");
            var upgrade = WaitPopup<PremiumUpgradePopup>();
            var premium = GameBoot.Resolve<PremiumChecker>();
            var worlds = GameBoot.Resolve<WorldDataManager>();
            // Unpaid: nothing changes.
            Tap(upgrade, "buyButton");
            // Without an approved purchase the overlay shows a message to close, premium stays off
            // and the gate data remains.
            Tap(PopupSystems.Overlay.TopPopup, "okButton");
            Assert.False(premium.IsPremiumVersion);
            Assert.NotNull(worlds.GetGateData(LevelId.WorldLevel(7)));

            // Approves only the next purchase, so the second tap succeeds.
            UnityEngine.Purchasing.FakeStore.ApproveNextPurchaseForTest();
            Tap(upgrade, "buyButton");
            Frames.RunUntil(() => premium.IsPremiumVersion, 300);
            // With premium, the world data reports no gate before level 7, the level is open, and
            // the player no longer stays in a gate.
            Assert.Null(worlds.GetGateData(LevelId.WorldLevel(7)));
            Assert.True(Game.IsOpenOrCompleted(LevelId.WorldLevel(7)));
            Assert.False(Game.IsStayInGate());
            // Its message reloads the map, now without the gate.
            var map = World3DScene.Instance;
            Tap(WaitPopup<MessagePopup>(), "okButton");
            // map holds the old scene object, and Unity's equality makes it compare to null once
            // it is destroyed, which shows the scene was reloaded rather than kept.
            Assert.True(Frames.RunUntil(() => map == null && World3DScene.Instance != null && !SceneLoader.IsLoading, 600));
            Assert.Null(World3DScene.Instance.GetGateObject(7));
            // With no gate in the way, the pin moves on to level 7.
            Assert.NotNull(World3DScene.Instance.GetLevelObject(7).GetComponentInChildren<PlayerPin>());

            // Every level cleared: the map congratulates once.
            Game.__ClearLevels(22, false, false);
            LoadMap();
            Tap(WaitPopup<CubeLevelResultPopup>(), "okButton"); // levels 4 and 5 were a cube round
            Tap(WaitPopup<MessagePopup>(), "okButton"); // the boss of level 10 dies
            Tap(WaitPopup<MessagePopup>(), "okButton");
            Assert.Contains(Host.Boot.Popups, p => p.Contains("You cleared every level."));
            // Recorded as 23, one past the last of the 22 cleared levels.
            Assert.Equal(23, GameBoot.Player.GetService<PlayerFlagService>().LastAllClearCongratsLevel);
            var count = Host.Boot.Popups.Count;
            LoadMap();
            // A second load adds no popup, so the congratulation isn't repeated.
            Assert.Equal(count, Host.Boot.Popups.Count);
            Assert.Null(GameObject.Find("screenObject"));
        }

        [Fact]
        public void Friends_progress_from_the_server_puts_at_most_three_pins_on_a_level()
        {
            GameBoot.Start();
            Game.__ClearLevels(5, false, false);
            var bridge = GameBoot.Resolve<SocialGaming.IGamingBridge>();
            // Run starts the authorization, and the test then waits for the bridge to report it.
            GameBoot.Resolve<SocialGamingMediator>().Authorize().Run();
            Assert.True(Frames.RunUntil(() => bridge.IsAuthorized(), 300));
            // The Facebook stand-in has no friends and the server knows only the local player (at
            // level 5 now): four friend entries of that player stand in for four friends.
            var session = bridge.GetType().GetMethod("GetSession", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bridge, null);
            for (int i = 0; i < 4; i++)
            {
                ((SocialGaming.Facebook.LocalSession)session).AddFriend(new SocialGaming.Facebook.FbUser { id = Facebook.Unity.FB.LocalUserId, name = "friend" + i });
            }

            LoadMap();
            var level5 = World3DScene.Instance.GetLevelObject(5);
            Assert.True(Frames.RunUntil(() => level5.GetFriendsCount() > 0, 300));
            // Four friends stand on level 5, but only three pins are placed.
            Assert.Equal(3, level5.GetComponentsInChildren<FriendPin>().Length);
            // No friend is on level 6, so it gets no pins.
            Assert.Empty(World3DScene.Instance.GetLevelObject(6).GetComponentsInChildren<FriendPin>());

            // Signing out takes the pins away.
            WorldMapDebugFunctions.Logout();
            Assert.True(Frames.RunUntil(() => !bridge.IsAuthorized(), 120));
            // Checked right after the bridge reports signed out, with no further frames advanced.
            Assert.Empty(level5.GetComponentsInChildren<FriendPin>());
        }

        [Fact]
        public void Back_from_a_level_a_free_player_sees_an_ad_and_after_five_the_premium_offer()
        {
            GameBoot.Start();
            Game.__ClearLevels(5, false, false);
            GameBoot.Player.GetService<PlayerFlagService>().CubeLevelUnlockedHasPlayed = true;
            LoadMap();
            // Waits up to 600 frames for no popup to be on top, without asserting the result.
            Frames.RunUntil(() => PopupSystem.Default.TopPopup == null, 600);
            Tap(World3DScene.Instance.GetLevelObject(5), "display");
            Tap(WaitPopup<GameStartPopup>(), "startButton");
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && GameScene.instance != null && !SceneLoader.IsLoading, 900));

            var ads = GameBoot.Resolve<FullScreenAdManager>();
            // Zeroed so the single return to the map counts as exactly one view.
            ads.ResetViewCount();
            GameScene.instance.GoWorldMapFromMenu();
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene" && !SceneLoader.IsLoading, 900));
            Assert.Equal(1, ads.GetViewCount());

            // Forcing the stored count to 5 makes the next map load offer premium instead of an
            // ad, and the count starts over at 0.
            GameBoot.Resolve<PreferencesManager>().GetPref<MiscPref>().SetValue("fullscreen_ad_view_count", 5);
            LoadMap();
            WaitPopup<PremiumUpgradePopup>();
            Assert.Equal(0, ads.GetViewCount());
        }
    }
}
