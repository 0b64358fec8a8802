/*
 * Drives the player services directly, and the world map where the rule shows there, to check the
 * progress rules. Clear wraps CompleteLevel and returns the bonus it pays, so tests can chain
 * clears and check their payments. The tests cover level opening and best results, gate lockers,
 * hidden levels opened by owning a mascot set, cube level rounds and their scheduling, and the
 * daily login streak. Each starts from GameBoot.Start and reads state through the Game and
 * Inventory properties.
 */
using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    // Level and gate state rules, hidden levels, cube levels, daily login streak.
    public class ProgressTests
    {
        static PlayerGameService Game
        {
            get { return GameBoot.Player.GetService<PlayerGameService>(); }
        }

        static PlayerInventoryService Inventory
        {
            get { return GameBoot.Player.GetService<PlayerInventoryService>(); }
        }

        static int Clear(LevelId id, int stars, int score, int cube = 0)
        {
            // Every clear reports a time of 10 seconds; only the stars, score and cube count vary
            // between calls.
            return Game.CompleteLevel(new PlayerGameResult { levelId = id, stars = stars, score = score, time = 10f, cube = cube }).bonusCube;
        }

        [Fact]
        public void A_cleared_level_keeps_its_best_result_and_opens_the_next_level_or_its_gate()
        {
            GameBoot.Start();
            var two = LevelId.WorldLevel(2);
            // A closed level cannot be started; the service throws with the LEVEL_CLOSED code.
            var error = Assert.Throws<StateOperationException>(() => Game.StartLevel(two, PlayerGameService.StartLevelOptions.NONE));
            Assert.Equal(StateOperationError.LEVEL_CLOSED, error.ErrorCode);
            Clear(two, 3, 900);
            // Completing a closed level does not open or complete it.
            Assert.Equal(LevelProgress.CLOSED, Game.GetLevelState(two).progress);

            Clear(LevelId.WorldLevel(1), 2, 500);
            // The worse second clear does not lower the best stars or score kept from the first.
            Clear(LevelId.WorldLevel(1), 1, 300);
            var one = Game.GetLevelState(LevelId.WorldLevel(1));
            Assert.Equal(LevelProgress.COMPLETED, one.progress);
            Assert.Equal(2, one.collectedStars);
            Assert.Equal(500, one.bestScore);
            Assert.Equal(LevelProgress.OPENED, Game.GetLevelState(two).progress);
            // The stay level moves to the first level not yet cleared.
            Assert.Equal(2, Game.GetStayLevel());

            // Tutorial levels pay no first-clear cubes; later levels pay once.
            Clear(two, 1, 100);
            // After level 2 the player is still in the tutorial; clearing level 3 ends it.
            Assert.True(Game.IsPlayingTutorial);
            Assert.Equal(0, Clear(LevelId.WorldLevel(3), 1, 100));
            Assert.False(Game.IsPlayingTutorial);
            Assert.Equal(10, Clear(LevelId.WorldLevel(4), 1, 100));
            // A repeat clear pays nothing even with more stars, so the inventory holds only the
            // single 10.
            Assert.Equal(0, Clear(LevelId.WorldLevel(4), 3, 100));
            Assert.Equal(10, Inventory.Cube.safeCount.Value);

            // Level 7 is behind a gate: clearing 6 opens the gate, not the level; its lockers open
            // one per unlockTime seconds, and the third opens the level.
            Clear(LevelId.WorldLevel(5), 1, 100);
            Clear(LevelId.WorldLevel(6), 1, 100);
            var seven = LevelId.WorldLevel(7);
            var gate = Game.GetGateState(seven);
            Assert.Equal(GateProgress.OPENED, gate.progress);
            // Each locker opens after 3600 seconds.
            Assert.Equal(3600, gate.unlockTime);
            Assert.Equal(LevelProgress.CLOSED, Game.GetLevelState(seven).progress);
            // Moving the gate's open time back three unlock periods plus 5 seconds makes all three
            // lockers due at the next update.
            gate.lastOpenTimeUtc = DateTime.UtcNow.AddSeconds(-3 * 3600 - 5);
            Game.UpdateGateLockers();
            Assert.True(gate.IsUnlocked);
            Assert.Equal(LevelProgress.OPENED, Game.GetLevelState(seven).progress);
            Clear(LevelId.WorldLevel(6), 3, 100);
            // Clearing the level before the gate again leaves the unlocked gate unlocked.
            Assert.True(gate.IsUnlocked);
        }

        [Fact]
        public void Owning_a_mascot_set_opens_its_hidden_levels_and_clearing_them_pays_jewels_once()
        {
            GameBoot.Start();
            // Clears levels so hidden levels are reachable.
            Game.__ClearLevels(5, false, false);
            GameBoot.Player.GetService<PlayerFlagService>().CubeLevelUnlockedHasPlayed = true;
            var h1 = LevelId.HiddenLevel("h1", 1);
            var h2 = LevelId.HiddenLevel("h1", 2);
            Inventory.EnsureMascot("coco");
            // One mascot of the set is not enough; the level opens only when the second one is
            // owned too.
            Assert.Equal(LevelProgress.CLOSED, Game.GetLevelState(h1).progress);
            Inventory.EnsureMascot("luna");
            Assert.Equal(LevelProgress.OPENED, Game.GetLevelState(h1).progress);

            var start = Game.StartLevel(h1, PlayerGameService.StartLevelOptions.NONE);
            // Starting the hidden level plays as the set's first mascot and loads the set's own
            // map package.
            Assert.Equal("coco", start.customMascotId);
            Assert.Equal("Map/h1_a", start.mapPkgUris[0].basePath);
            Assert.Equal(20, Clear(h1, 3, 100));
            Assert.Equal(LevelProgress.OPENED, Game.GetLevelState(h2).progress);

            // Back on the map from it: the set's list opens and offers the next one; its first
            // button offers level 1 again.
            WorldMapTests.LoadMap(new World3DSceneParam(World3DSceneParam.Type.GO_NEW_LEVEL, h1));
            // Coming back from h1, a start popup opens first; it is dismissed so the set's list
            // comes up.
            WorldMapTests.WaitPopup<GameStartPopup>().Dismiss();
            WorldMapTests.Tap(WorldMapTests.WaitPopup<HiddenLevelPopup>(), "button");
            Assert.Equal(h1, WorldMapTests.WaitPopup<GameStartPopup>().Prop.LevelId);
            Assert.Contains(Host.Boot.Popups, p => p.Contains("Hidden 2"));
            PopupSystem.Default.DismissAll();

            var mascots = GameBoot.Player.GetService<PlayerMascotService>();
            Assert.False(mascots.HavePendingClearReward("h1"));
            Clear(h2, 3, 100);
            // Clearing the set's last level leaves a reward pending rather than paying it at once.
            Assert.True(mascots.HavePendingClearReward("h1"));

            // The world map hands out the set's reward when it comes up.
            WorldMapTests.LoadMap();
            WorldMapTests.Tap(WorldMapTests.WaitPopup<MessagePopup>(), "okButton");
            Assert.Contains(Host.Boot.Popups, p => p.Contains("You cleared the Hidden Friends level!"));
            WorldMapTests.WaitPopup<MoneyRewardPopup>();
            Assert.Equal(5, Inventory.Jewel.safeCount.Value);
            // Giving the reward again fails once it has been paid.
            var error = Assert.Throws<StateOperationException>(() => mascots.GivePendingClearReward("h1"));
            Assert.Equal(6, error.ErrorCode);
            Assert.Null(UnityEngine.GameObject.Find("screenObject"));
        }

        [Fact]
        public void Cube_levels_are_picked_from_passed_levels_pay_once_and_come_back_after_the_interval()
        {
            GameBoot.Start();
            Game.__ClearLevels(5, false, false); // the map then shows world 1
            var state = Game.GetGameState();
            // Made when the stay level reached 6: two of the passed levels, 1-3 excluded.
            Assert.Equal(new[] { 4, 5 }, state.cubeLevels);
            // Started from the map, a cube level has cubes where its cookies were.
            GameBoot.Player.GetService<PlayerFlagService>().CubeLevelUnlockedHasPlayed = true;
            WorldMapTests.LoadMap();
            WorldMapTests.Tap(World3DScene.Instance.GetLevelObject(4), "display");
            WorldMapTests.Tap(WorldMapTests.WaitPopup<GameStartPopup>(), "startButton");
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && GameScene.instance != null && !SceneLoader.IsLoading, 900));
            Assert.True(GameScene.instance.LevelParameters.playCubeLevel);
            var objects = UnityEngine.Object.FindObjectsOfType<MapObject>().Select(m => m.Typename).ToList();
            Assert.Contains("Cube", objects);
            Assert.DoesNotContain("Cookie", objects);
            var cubes = Inventory.Cube.safeCount.Value;
            // A cube level pays the cubes of its result once; the repeat clear pays 0.
            Assert.Equal(3, Clear(LevelId.WorldLevel(4), 3, 100, 3));
            Assert.Equal(0, Clear(LevelId.WorldLevel(4), 3, 100, 3));
            // Claiming pays nothing while the round still has a level left to clear.
            Assert.Equal(0, Game.ClaimCubeLevels());
            Clear(LevelId.WorldLevel(5), 3, 100, 2);
            // Back on the map, the round's reward is claimed and shown with its levels, once.
            WorldMapTests.LoadMap();
            var result = WorldMapTests.WaitPopup<CubeLevelResultPopup>();
            Assert.Equal(new[] { 4, 5 }, result.Prop.Levels);
            WorldMapTests.Tap(result, "okButton");
            WorldMapTests.LoadMap();
            Assert.Equal(cubes + 155, Inventory.Cube.safeCount.Value);
            // The round's list is emptied once its reward is claimed.
            Assert.Empty(state.cubeLevels);

            // Two days and the short interval later, the next set starts on the last due cycle.
            var away = TimeSpan.FromMinutes(100 + 2 * 1440 + 60);
            state.cubeLevelStartTime -= away;
            // Both times move back together; due is the shifted time at which the next set was to
            // be made.
            var due = (state.cubeLevelNextGenTime -= away).Value;
            WorldMapTests.LoadMap();
            Assert.Equal(2, state.cubeLevels.Length);
            Assert.All(state.cubeLevels, l => Assert.InRange(l, 4, 6));
            // The new set starts two whole days after the due time, the last cycle already passed,
            // and the next one is due a day after that.
            Assert.Equal(due.AddDays(2), state.cubeLevelStartTime);
            Assert.Equal(due.AddDays(3), state.cubeLevelNextGenTime);
        }

        [Fact]
        public void Logins_on_following_UTC_days_build_a_streak_that_earns_its_achievements()
        {
            GameBoot.Start();
            var root = GameBoot.Player.RootState;
            var achievements = GameBoot.Player.GetService<PlayerAchievementService>();
            var user = GameBoot.Player.GetService<PlayerUserService>();
            // A last login on the previous UTC day makes this login the next one in the streak.
            root.lastDay = DateTime.UtcNow.AddDays(-1);
            WorldMapTests.LoadMap();
            // Loading the map counts the login, so the streak reaches 2 and its achievement is
            // earned.
            Assert.Equal(2, root.maxConsecutiveDays);
            Assert.True(achievements.GetState("consecutive_login_2").achieved);
            user.CheckDailyLogin();
            // A second check on the same day does not add to the streak.
            Assert.Equal(2, root.maxConsecutiveDays);

            root.lastDay = DateTime.UtcNow.AddDays(-2);
            user.CheckDailyLogin();
            // A gap of two days drops the streak back to 1.
            Assert.Equal(1, root.maxConsecutiveDays);

            root.maxConsecutiveDays = 6;
            root.lastDay = DateTime.UtcNow.AddDays(-1);
            Assert.False(achievements.GetState("consecutive_login_7").achieved);
            // Extending a streak of 6 by one day reaches 7 and earns the 7-day achievement in the
            // same check.
            user.CheckDailyLogin();
            Assert.Equal(7, root.maxConsecutiveDays);
            Assert.True(achievements.GetState("consecutive_login_7").achieved);
        }
    }
}
