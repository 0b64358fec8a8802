/*
 * Checks that the player state survives the local save path. Each test gets its own temporary
 * directory as the persistent data path. OpenStore creates the three prefs, loads them, and wraps
 * the player-state pref in a PlayerStateStore that reads from disk. Saving has to go store, then
 * prefs, then flush before the file exists. A second OpenStore over the same directory then reads
 * the state back. The last test works on dumps in memory only and checks the gift count when one
 * state is loaded over another.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The local save of the player state, as GameManager joins it (prefs, state store, one file).
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// A unique directory per test instance keeps one test's save file apart from another's.
        /// The "N" format writes the GUID as 32 hex digits with no dashes.
        /// </summary>
        readonly string dir_ = Path.Combine(Path.GetTempPath(), "save-" + Guid.NewGuid().ToString("N"));

        public SaveTests()
        {
            Directory.CreateDirectory(dir_);
            // Points the game's save location at the temp directory; the test later reads
            // saved_game straight from dir_.
            Application.SetPersistentDataPath(dir_);
        }

        public void Dispose()
        {
            // The recursive delete removes the save file and anything else written there during
            // the test.
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// Order matters here. The prefs exist before LoadPrefs, and the store is built on the
        /// loaded PlayerStatePref before LoadFromDisk. Calling this a second time over the same
        /// directory is what shows the values came back from the file and not from memory.
        /// </summary>
        static PlayerStateStore OpenStore(out PreferencesManager prefs)
        {
            prefs = new PreferencesManager();
            prefs.CreatePref<SettingsPref>();
            prefs.CreatePref<MiscPref>();
            prefs.CreatePref<PlayerStatePref>();
            prefs.LoadPrefs();
            var store = new PlayerStateStore(prefs.GetPref<PlayerStatePref>());
            store.LoadFromDisk();
            return store;
        }

        [Fact]
        public void Player_state_saved_to_the_file_loads_back_equal()
        {
            PreferencesManager prefs;
            var store = OpenStore(out prefs);
            var state = store.State;
            state.game.stayLevel = 4;
            state.game.cubeLevels = new[] { 2, 3 };
            state.game.cubeLevelNextGenTime = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
            var level = state.GetLevel(LevelId.WorldLevel(2));
            level.progress = LevelProgress.COMPLETED;
            level.bestScore = 1234;
            level.challengeStates[1] = true;
            state.GetLevel(LevelId.HiddenLevel("h1", 1)).collectedStars = 2;
            state.GetItem("jewel").safeCount.Value = 42;
            var gate = state.GetGate(LevelId.WorldLevel(7));
            gate.SetLockerProgress(1, GateLockerProgress.TIME);
            gate.SetLockerFriendId(2, "fb@1");
            state.lastDay = null;
            state.flag.boughtPremium = false;

            // The store first copies the state into its pref, then the prefs are saved and
            // flushed. Only after these three steps must saved_game exist, and its text starts
            // with '{'.
            store.SaveToPrefs();
            prefs.SavePrefs();
            prefs.Flush();

            var saved = File.ReadAllText(Path.Combine(dir_, "saved_game"));
            Assert.StartsWith("{", saved);

            var loaded = OpenStore(out prefs).State;
            Assert.Equal(4, loaded.game.stayLevel);
            Assert.Equal(new[] { 2, 3 }, loaded.game.cubeLevels);
            Assert.Equal(state.game.cubeLevelNextGenTime, loaded.game.cubeLevelNextGenTime);
            Assert.Null(loaded.game.cubeLevelStartTime);
            var loadedLevel = loaded.GetLevel(LevelId.WorldLevel(2));
            Assert.Equal(LevelProgress.COMPLETED, loadedLevel.progress);
            Assert.Equal(1234, loadedLevel.bestScore);
            // Only index 1 was set to true, yet the array comes back with two elements; index 0
            // reads false.
            Assert.Equal(new[] { false, true }, loadedLevel.challengeStates);
            Assert.Equal(2, loaded.GetLevel(LevelId.HiddenLevel("h1", 1)).collectedStars);
            Assert.Equal(42, loaded.GetItem("jewel").safeCount.Value);
            var loadedGate = loaded.GetGate(LevelId.WorldLevel(7));
            Assert.Equal(GateLockerProgress.TIME, loadedGate.GetLockerProgress(1));
            // Locker 0 was never set, so it reads back as CLOSED while locker 1 keeps TIME.
            Assert.Equal(GateLockerProgress.CLOSED, loadedGate.GetLockerProgress(0));
            Assert.Equal("fb@1", loadedGate.GetLockerFriendId(2));
        }

        [Fact]
        public void A_missing_save_file_gives_the_default_state()
        {
            PreferencesManager prefs;
            var state = OpenStore(out prefs).State;
            Assert.Equal("max", state.activeMascotId);
            Assert.Equal(0, state.GetItem("jewel").safeCount.Value);
            Assert.Equal(LevelProgress.CLOSED, state.GetLevel(LevelId.WorldLevel(1)).progress);
        }

        [Fact]
        public void Loading_a_save_never_lowers_the_gift_count()
        {
            // No disk is involved. A dump with gift count 1 is loaded over a state holding 3 and
            // the count stays 3. Loaded over a fresh state, the same dump gives 1.
            var older = new PlayerState();
            older.gift.giftCount = 1;
            var dump = older.Dump();

            var local = new PlayerState();
            local.gift.giftCount = 3;
            local.LoadOverwrite(dump);
            Assert.Equal(3, local.gift.giftCount);

            var fresh = new PlayerState();
            fresh.LoadOverwrite(dump);
            Assert.Equal(1, fresh.gift.giftCount);
        }
    }
}
