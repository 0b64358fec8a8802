/*
 * Drives the running game through its developer tools and checks the visible results. Each test
 * boots with GameBoot.Start or SocialTests.BootAndLogIn. It then acts through
 * Host.Program.Execute, simulated clicks or components built in code. Frames.RunUntil advances
 * frames until a condition holds or a frame limit passes. Toasts and popups recorded on Host.Boot
 * are the observable output, and the map test compares serialized MapFile text before and after a
 * save and reload.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Debug console and cheats, map editing round trip, action-script sandbox scenes.
    public class ToolsTests
    {
        /// <summary>
        /// Waits up to 900 frames for this exact line among the toasts Host.Boot has recorded,
        /// returning false rather than failing when it never appears, so callers wrap it in
        /// Assert.True.
        /// </summary>
        static bool Toasted(string line)
        {
            return Frames.RunUntil(() => Host.Boot.Toasts.Contains(line), 900);
        }

        [Fact]
        public void Debug_console_commands_run_the_scenes_debug_functions_and_report_failures()
        {
            GameBoot.Start();
            var hearts = GameBoot.Player.GetService<PlayerHeartService>();
            var count = hearts.GetHeartCount();
            Host.Program.Execute("ConsumeHeart 2");
            Assert.Equal(count - 2, hearts.GetHeartCount());
            Assert.True(Toasted("Executed: ConsumeHeart 2"));

            Host.Program.Execute("NoSuchCheat");
            Assert.True(Toasted("Can't find a func: NoSuchCheat"));
            // An argument that doesn't parse shows the error and runs nothing.
            Host.Program.Execute("ConsumeHeart two");
            // The whole text, argument included, is echoed in the error, so a call whose argument
            // won't parse is reported like an unknown name.
            Assert.True(Toasted("Can't find a func: ConsumeHeart two"));
            Assert.Equal(count - 2, hearts.GetHeartCount());
            Assert.Contains(Host.Boot.Popups, p => p.StartsWith("MessagePopup:"));
        }

        [Fact]
        public void A_cheat_typed_in_the_game_scene_clears_the_level_and_its_result_shows_the_new_best()
        {
            SocialTests.BootAndLogIn();
            var game = GameBoot.Player.GetService<PlayerGameService>();
            // Past the tutorial levels, where the result shows the friends' leaderboard.
            game.__ClearLevels(3, true, false);
            GameStartHelper.StartLevel(LevelId.WorldLevel(4), PlayerGameService.StartLevelOptions.NONE);
            // The cheat is sent only once loading is done and the game is in its play state, so it
            // acts on a running level.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && !SceneLoader.IsLoading && GameScene.instance.State == GameState.STATE_PLAY, 1200));
            Host.Program.Execute("PerfectClear");
            Assert.True(Toasted("Executed: PerfectClear"));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.TopPopup is GameResultPopup, 1200));
            // The cleared level's best score is stored as 1500 before the leaderboard bar is
            // checked for the same value.
            Assert.Equal(1500, game.GetLevelState(LevelId.WorldLevel(4)).bestScore);
            var bar = SocialTests.Find(PopupSystem.Default.TopPopup.transform, "bar0");
            // The bar may be filled after the popup opens, so its activation and its text are
            // polled together with RunUntil's default limit.
            Assert.True(Frames.RunUntil(() => bar.gameObject.activeSelf && SocialTests.Find(bar, "scoreText").GetComponent<UnityEngine.UI.Text>().text == "1500"));
        }

        [Fact]
        public void Withdraw_in_the_test_popup_clears_the_player_and_returns_to_login()
        {
            GameBoot.Start();
            GameBoot.Player.GetService<PlayerGameService>().__ClearLevels(3, true, false);
            var login = Object.FindObjectOfType<LoginScene>();
            Assert.True(EventSystem.Click("ninjaButton"));
            // The condition is always false, so this only advances two frames for the test popup
            // to build its rows.
            Frames.RunUntil(() => false, 2);
            // Picks the row by its title text; First throws if no row carries it.
            var row = PopupSystem.Default.TopPopup.GetComponentsInChildren<TestListItem>().First(x => x.titleText.text == "탈퇴하기");
            Assert.True(EventSystem.Click(row.testButton.gameObject));
            // A stay level of 1 shows that the progress set by __ClearLevels was wiped.
            Assert.True(Frames.RunUntil(() => GameBoot.Player.GetService<PlayerGameService>().GetStayLevel() == 1, 900));
            // Comparing against the instance found earlier proves a new login scene was loaded,
            // not the old one kept.
            Assert.True(Frames.RunUntil(() => Object.FindObjectOfType<LoginScene>() != login && GameBoot.Scene == "LoginScene", 900));
        }

        [Fact]
        public void An_edited_map_saves_through_its_MapEdit_loads_again_and_plays_as_the_editor_plays_it()
        {
            GameBoot.Start();
            // MapEdit sits on the same GameObject as the Map it edits.
            var edit = new GameObject("edit").AddComponent<Map>().gameObject.AddComponent<MapEdit>();
            edit.baseFile = Resources.Load<MapFile>("Map/w1_a");
            edit.decoFile = Resources.Load<MapFile>("Map/w1_a.deco");
            Assert.True(edit.Load());
            var blocks = edit.GetComponentsInChildren<MapObjectBlock>(true).Length;
            Assert.True(blocks > 0);
            var objects = edit.GetComponentsInChildren<MapObject>(true).Length;

            var shipped = edit.baseFile.data_json2;
            var shippedDeco = edit.decoFile.data_json2;
            // Fresh empty MapFile instances, so whatever Save writes into them comes only from the
            // loaded objects.
            edit.baseFile = ScriptableObject.CreateInstance<MapFile>();
            edit.decoFile = ScriptableObject.CreateInstance<MapFile>();
            Assert.True(edit.Save());
            // Plain string equality: a load followed by a save reproduces the shipped data
            // exactly.
            Assert.Equal(shipped, edit.baseFile.data_json2);
            Assert.Equal(shippedDeco, edit.decoFile.data_json2);

            Assert.True(edit.Load());
            Assert.Equal(blocks, edit.GetComponentsInChildren<MapObjectBlock>(true).Length);
            Assert.Equal(objects, edit.GetComponentsInChildren<MapObject>(true).Length);

            // Played from the editor, the game scene takes the map under its map system as it is.
            Assert.True(Host.Boot.PlayEditedMap("w1_a", 4));
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 900));
            Assert.Equal("w1_a", GameScene.instance.ActiveMap.name);
            Assert.Null(GameObject.Find("screenObject"));
        }

        [Fact]
        public void Sandbox_cookie_action_bobs_the_cookie_and_F5_replays_the_unlock()
        {
            GameBoot.Start();
            var cookie = new GameObject("cookie");
            var particles = new GameObject("particles").AddComponent<ParticleSystem>();
            var sample = new GameObject("t_cookie").AddComponent<t_CookieAction>();
            sample.cookies = new[] { cookie };
            sample.cookieParticles = new[] { particles };
            sample.cookieOnUI = new GameObject("cookieOnUI");
            // One cycle: the particles start within 10 frames, the cookie rises above 0.1, then
            // the particles stop and the cookie is back at rest.
            Assert.True(Frames.RunUntil(() => particles.isPlaying, 10));
            Assert.True(Frames.RunUntil(() => cookie.transform.localPosition.y > 0.1f, 60));
            Assert.True(Frames.RunUntil(() => !particles.isPlaying, 300));
            // Compared to three decimal places, so a tiny float remainder still passes.
            Assert.Equal(0f, cookie.transform.localPosition.y, 3);

            var unlock = new GameObject("unlock").AddComponent<t_UnlockAction>();
            unlock.locked = new GameObject("locked");
            unlock.unlocked = new GameObject("unlocked");
            unlock.jewel = new GameObject("jewel");
            // Added after the unlock sample's fields are set; the sample is then left to run to
            // its unlocked state.
            new GameObject("env").AddComponent<t_ActionEnv>();
            Assert.True(Frames.RunUntil(() => unlock.unlocked.activeSelf && !unlock.locked.activeSelf, 600));
            Frames.RunUntil(() => false, 120);
            Input.PressKey(KeyCode.F5);
            // F5 brings the locked state back within 30 frames, and the unlock then plays through
            // again.
            Assert.True(Frames.RunUntil(() => unlock.locked.activeSelf, 30));
            Assert.True(Frames.RunUntil(() => unlock.unlocked.activeSelf && !unlock.locked.activeSelf, 600));
        }
    }
}
