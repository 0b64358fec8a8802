using System.Collections.Generic;
using System.Reflection;
using ActionEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Steps a player takes to reach a level (shared by GamePlayTests and LevelTests).</summary>
    static class PlaySteps
    {
        /// <summary>Types a line into the scene's debug console, as the host does.</summary>
        public static void Console(string line)
        {
            var window = DebugWindow.Instance;
            window.OpenInput();
            var field = (InputField)typeof(DebugWindow).GetField("inputField", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            Assert.True(field.TypeText(line) && field.PressEnter());
            PlayerLoop.RunFrame();
        }

        public static bool Tap(string name)
        {
            Frames.RunUntil(() => EventSystem.IsTouchable(GameObject.Find(name)), 600);
            return EventSystem.Click(name);
        }

        /// <summary>Taps the named button of the open popup of that class.</summary>
        public static bool TapIn<T>(string name) where T : PopupBase
        {
            var popup = PopupSystem.Default.FindPopup<T>();
            foreach (var t in popup.GetComponentsInChildren<Transform>())
            {
                if (t.name == name)
                {
                    Frames.RunUntil(() => EventSystem.IsTouchable(t.gameObject), 600);
                    return EventSystem.Click(t.gameObject);
                }
            }
            return false;
        }

        public static bool Shown(string popup)
        {
            return Host.Boot.Popups.Exists(p => p.StartsWith(popup + ":"));
        }

        /// <summary>Boots, clears the levels before it with the console, and leaves the world map at
        /// the start popup that it opens for the next level.</summary>
        public static void ToStartPopupOf(int level)
        {
            GameBoot.Start();
            Console("ClearLevel " + (level - 1));
            Assert.True(Tap("okButton")); // the world map's welcome message
            Assert.True(Frames.RunUntil(() => Shown("GameStartPopup") && EventSystem.IsTouchable(GameObject.Find("startButton"))));
        }

        public static GameScene Play(int level)
        {
            ToStartPopupOf(level);
            Assert.True(Tap("startButton"));
            Assert.True(Frames.RunUntil(Playing, 900));
            return GameScene.instance;
        }

        /// <summary>A level behind the gates (the boss level 10, the platform levels of worlds 3 and 4) started
        /// from its start popup, as a tap on its marker does.</summary>
        static void StartAnyLevel(int level)
        {
            GameBoot.Start();
            Console("SetPlayAnyLevel true");
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene" && !SceneLoader.IsLoading, 900));
            Popup<GameStartPopup, GameStartPopupProp>.Create().SetLevelId(LevelId.WorldLevel(level)).Open();
            Assert.True(Tap("startButton"));
        }

        /// <summary>The boss level (10); returns once its intro has shown the boss warning.</summary>
        public static GameScene StartBossLevel()
        {
            StartAnyLevel(10);
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && BossWarning.Instance != null && BossWarning.Instance.Visible, 900));
            return GameScene.instance;
        }

        /// <summary>The boss level, once its intro has ended and play has begun.</summary>
        public static GameScene PlayBossLevel()
        {
            StartBossLevel();
            Assert.True(Frames.RunUntil(Playing, 900));
            return GameScene.instance;
        }

        /// <summary>A level behind the gates, once play has begun.</summary>
        public static GameScene PlayAnyLevel(int level)
        {
            StartAnyLevel(level);
            Assert.True(Frames.RunUntil(Playing, 900));
            return GameScene.instance;
        }

        public static bool Playing()
        {
            // The loading screen takes no input until it has gone (SceneLoader drops a load asked for before).
            return GameBoot.Scene == "GameScene" && GameScene.instance != null && GameScene.instance.State == GameState.STATE_PLAY && !SceneLoader.IsLoading;
        }
    }

    // Playing a level and the scene rules under it (challenge rule, bounds tracking, touch recognizer,
    // the special platforms of worlds 3 and 4).
    public class GamePlayTests
    {
        sealed class TouchLog : IClickEvent, IJustDragEvent
        {
            public readonly List<string> events = new List<string>();
            public void OnClick(TouchEventData e) { events.Add("click"); }
            public void OnBegin(TouchEventData e) { events.Add("begin"); }
            public void OnDrag(TouchEventData e) { events.Add("drag"); }
            public void OnEnd(TouchEventData e) { events.Add("end"); }
        }

        [Fact]
        public void The_tutorial_level_starts_with_the_intro_map_costs_no_heart_and_is_cleared_by_walking_to_the_goals_its_notices_show()
        {
            GameBoot.Start();
            var hearts = GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount();
            Assert.True(EventSystem.Click("touchScreen"));
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene" && GameScene.instance != null, 900));
            var game = GameScene.instance;
            Assert.True(game.LevelParameters.isTutorial);
            Assert.Equal("max", game.PlayingMascotId);
            Assert.Equal("Intro", game.ActiveMap.name);
            Assert.Equal(0, game.MaxRetries);
            // The intro's script hands over to the level's own map, whose tutorial shows the hidden goal with its notice.
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && game.ActiveMap.name == "tutorial_a1", 1800));
            Assert.False(game.ActiveMap.Checkpoint.gameObject.activeSelf);
            Assert.True(Frames.RunUntil(() => Object.FindObjectOfType<Tutorial_01_A1>().clickSprite.activeSelf, 300));
            Assert.True(game.ActiveMap.Checkpoint.gameObject.activeSelf);
            Input.SetKey(KeyCode.D, true);
            Assert.True(Frames.RunUntil(() => game.ActiveMap.name == "tutorial_b1", 1200));
            Input.SetKey(KeyCode.D, false);
            // The second map's goal, to the left, shows with its own notice.
            Assert.True(Frames.RunUntil(() => Object.FindObjectOfType<Tutorial_01_B1>().clickSprite.activeSelf, 600));
            Input.SetKey(KeyCode.A, true);
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 1800));
            Input.SetKey(KeyCode.A, false);
            Assert.Equal(LevelProgress.COMPLETED, GameBoot.Player.GetService<PlayerGameService>().GetLevelState(LevelId.WorldLevel(1)).progress);
            Assert.Equal(hearts, GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount());
        }

        [Fact]
        public void A_level_loads_its_maps_with_the_challenge_rule_camera_bounds_and_touch_control()
        {
            var game = PlaySteps.Play(4);
            Assert.Equal(2, game.MapSystem.Maps.Count);
            Assert.Equal("w1_a", game.ActiveMap.name);
            Assert.IsType<NormalModeRule>(game.PlayModeRule);
            Assert.Equal(ViewType.FRONT, game.ViewType);

            // Level 4 has a challenge; it is not won while cookies are left.
            var cookies = game.ActiveMap.CookieFlatObjectManager;
            Assert.True(cookies.TotalScore > 0);
            Assert.Equal(0, cookies.CurrentScore);
            Assert.True(game.ChallengeRuleManager.HasChallenge);
            Assert.False(game.ChallengeRuleManager.CurrentRule.IsSuccess);

            // w1_a's blocks lie in a row from x 0 to 5, one high: framed by their unit boxes.
            Assert.Equal(new Vector3(2.5f, -0.5f, 0f), game.BoundsTracker.CenterPos);
            Assert.Equal(2f, game.BoundsTracker.ComputeCameraProjectionSize(Vector3.zero, false), 3);
            Assert.True(game.BoundsTracker.ComputeCameraProjectionSize(new Vector3(0f, 90f, 0f), false) >= 2f);

            // A tap and a drag on the touch area reach the listeners registered on it.
            var log = new TouchLog();
            var recognizer = GameObject.Find("TouchControl").GetComponent<TouchControlRecognizer>();
            recognizer.Register<IClickEvent>(log);
            recognizer.Register<IJustDragEvent>(log);
            Assert.True(EventSystem.Click("TouchControl"));
            Assert.Equal(new[] { "click" }, log.events);
            log.events.Clear();
            Assert.True(EventSystem.Drag("TouchControl", new Vector2(200f, 0f), 5));
            Assert.Equal("begin", log.events[0]);
            Assert.Contains("drag", log.events);
            Assert.Equal("end", log.events[log.events.Count - 1]);
            Assert.DoesNotContain("click", log.events);
        }

        [Fact]
        public void Holding_right_walks_over_the_cookies_to_the_checkpoint_and_the_next_phase()
        {
            var game = PlaySteps.Play(4);
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));
            var firstMap = game.ActiveMap;
            Input.SetKey(KeyCode.D, true);
            Frames.RunUntil(() => firstMap.CookieFlatObjectManager.CurrentScore > 0, 600);
            Assert.True(game.Character.ViewPosition.x > 0);
            // Another show-down (a function group on another layer) starting during the map's own.
            var next = firstMap.Next;
            Assert.True(Frames.RunUntil(() => next.gameObject.activeSelf, 1200));
            var groundY = game.Character.Position.y;
            PlatformGroupActions.ShowDown(new[] { new GameObject("group") });
            Assert.True(Frames.RunUntil(() => game.PhaseIndex == 1, 1200));
            Assert.Equal(groundY, next.StarterObject.nativePosition.y, 1);
            Input.SetKey(KeyCode.D, false);
            Assert.Equal(firstMap.CookieFlatObjectManager.TotalScore, firstMap.CookieFlatObjectManager.CurrentScore);
            Assert.True(Frames.RunUntil(() => game.ActiveMap != firstMap && game.Character.IsActorGrounded, 600));
        }

        [Fact]
        public void Hard_mode_from_the_start_popup_adds_small_cookies_on_the_path()
        {
            PlaySteps.ToStartPopupOf(4);
            Assert.True(PlaySteps.Tap("difficultyHardBtn"));
            Assert.True(GameBoot.Player.GetService<PlayerFlagService>().HardModeChecked); // remembered
            Assert.True(PlaySteps.Tap("startButton"));
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 900));
            var game = GameScene.instance;
            Assert.True(game.LevelParameters.isHardMode);
            int small = 0, big = 0;
            foreach (var obj in game.ActiveMap.GetComponentsInChildren<MapObject>(true))
            {
                small += obj.Typename == "SmallCookie" ? 1 : 0;
                big += obj.Typename == "Cookie" ? 1 : 0;
            }
            Assert.Equal(game.ActiveMap.PathData.CookiePositions.Count, small);
            Assert.Equal(2, big);
            Assert.True(game.ActiveMap.CookieFlatObjectManager.TotalScore > 4); // the two cookies give 4
        }

        [Fact]
        public void The_boss_level_plays_the_boss_rule_and_a_time_out_costs_the_player_a_life()
        {
            var game = PlaySteps.PlayBossLevel();
            Assert.IsType<BossModeRule>(game.PlayModeRule);
            Assert.Equal("w2_boss", game.ActiveMap.name);
            Assert.NotNull(Object.FindObjectOfType<Boss>());
            Assert.Equal("Boss", BGMPlayer.instance.PlayingBGMName);
            var health = game.FindOrCreateActionCounter<BossScoreActionCounter>();
            Assert.Equal(3, health.BossHealth);
            Assert.Equal(3, health.PlayerHealth);

            Input.PressKey(KeyCode.F5); // the cheat key uses up the boss timer
            Assert.True(Frames.RunUntil(() => health.PlayerHealth == 2, 120));
            Assert.Equal(3, health.BossHealth);
        }

        [Fact]
        public void Hint_play_replays_without_records_and_its_menu_returns_to_the_game()
        {
            var game = PlaySteps.Play(4);
            PlaySteps.Console("PlayBest 0"); // the console's way into hint play (as the hint button's reward does)
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance != game, 900));
            var hint = GameScene.instance;
            Assert.IsType<HintModeRule>(hint.PlayModeRule);
            Assert.False(hint.ChallengeRuleManager.HasChallenge);
            Assert.False(hint.shouldRecordPlayTime);
            Assert.False(AchievementManager.enabled);

            Host.Boot.Popups.Clear();
            Input.PressKey(KeyCode.Escape); // the hint's own menu
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("MessagePopup"), 120));
            Assert.True(PlaySteps.TapIn<MessagePopup>("cancelButton")); // exit
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance != hint, 900));
            Assert.IsType<NormalModeRule>(GameScene.instance.PlayModeRule);
            Assert.False(GameScene.instance.SceneParameters.playHint);
            Assert.True(AchievementManager.enabled);
        }

        [Fact]
        public void The_pause_menu_retries_for_free_until_the_retries_run_out()
        {
            var game = PlaySteps.Play(4);
            var hearts = GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount();
            for (int i = 1; i <= 3; i++)
            {
                Input.PressKey(KeyCode.Escape); // the back key opens the pause menu
                Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameMenuPopup>() != null, 120));
                Assert.True(game.IsPaused);
                Assert.Contains(Host.Boot.Popups, p => p.StartsWith("GameMenuPopup: Retry (" + (4 - i) + "/3)"));
                Assert.True(PlaySteps.Tap("retryButton"));
                Assert.True(Frames.RunUntil(() => PlaySteps.Shown("RetryPopup_Paid"), 120));
                // Phase 0: only the start is offered.
                Assert.False(GameObject.Find("checkpointButton").GetComponent<EvledorButton>().interactable);
                Assert.True(PlaySteps.Tap("beginningButton"));
                Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance != game, 900));
                game = GameScene.instance;
                Assert.Equal(i, game.RetryCount);
            }
            Assert.Equal(hearts, GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount());

            // No retries left: the menu's retry asks for a heart first.
            Host.Boot.Popups.Clear();
            Input.PressKey(KeyCode.Escape);
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameMenuPopup>() != null, 120));
            Assert.True(PlaySteps.Tap("retryButton"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("MessagePopup"), 120));
            Assert.True(PlaySteps.TapIn<MessagePopup>("okButton"));
            Frames.RunUntil(() => false, 30);
            Assert.Equal(hearts - 1, GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount());
            Assert.Equal(0, game.RetryCount);
        }

        [Fact]
        public void A_fan_lifts_the_character_to_its_ledge_and_gum_holds_it_until_a_half_turn()
        {
            var game = PlaySteps.PlayAnyLevel(14); // w3_fan, then w3_gum
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));
            Input.SetKey(KeyCode.D, true);
            // The checkpoint is on a ledge three cells up: only the fan's lift reaches it.
            Assert.True(Frames.RunUntil(() => game.Character.IsActorOnFan, 600));
            Assert.True(Frames.RunUntil(() => game.PhaseIndex == 1 && game.Character.IsTravelBlocked, 1800));
            Assert.IsType<GumPlatform>(game.Character.TouchingMapObject);
            var stuck = game.Character.Position;
            Frames.RunUntil(() => false, 60);
            Assert.Equal(stuck, game.Character.Position);
            Input.SetKey(KeyCode.D, false);
            // Seen from the back, the block behind the gum is in front: the character stands on it, free.
            LevelRuleTests.Turn(game);
            Assert.False(game.Character.IsTravelBlocked);
            Input.SetKey(KeyCode.A, true);
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 1200));
            Input.SetKey(KeyCode.A, false);
        }

        [Fact]
        public void The_hint_plays_the_portal_step_that_sends_the_character_to_the_portal_of_its_group()
        {
            var game = PlaySteps.PlayAnyLevel(13); // w3_portal: the ledge past the gap has the pair
            game.LoadHintScene(); // as the hint button's reward does: the path file's hint actions
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance != game, 900));
            var hint = GameScene.instance;
            Assert.Contains(PathHintAction.PORTAL, hint.ActiveMap.MapPackage.pathFile.HintActions);
            var portals = hint.ActiveMap.GetComponentsInChildren<PortalPlatform>();
            Assert.True(Frames.RunUntil(() => hint.Character.IsTransporting, 900));
            Assert.True(Frames.RunUntil(() => !hint.Character.IsTransporting, 300));
            Assert.Equal(portals[1].worldPosition + IntCoord.up, hint.Character.WorldPosition);
            Assert.All(portals, p => Assert.True(p.Used));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("MessagePopup"), 900)); // the hint's end
            Assert.Equal(hint.ActiveMap.CookieFlatObjectManager.TotalScore, hint.ActiveMap.CookieFlatObjectManager.CurrentScore);
        }

        [Fact]
        public void A_switch_turns_its_on_off_blocks_into_a_bridge_and_falling_platforms_fall_away_behind()
        {
            var game = PlaySteps.PlayAnyLevel(20); // w4_switch, then w4_falling
            var bridge = game.MapSystem.Maps[0].GetComponentsInChildren<OnOffPlatform>();
            var falling = game.MapSystem.Maps[1].GetComponentsInChildren<FallingPlatform>();
            Assert.All(bridge, b => Assert.False(b.PrimaryBlock.active));
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));
            Input.SetKey(KeyCode.D, true);
            Assert.True(Frames.RunUntil(() => bridge[0].PrimaryBlock.active && bridge[1].PrimaryBlock.colliderActive, 600));
            Assert.True(Frames.RunUntil(() => game.PhaseIndex == 1, 1200));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 1200));
            Input.SetKey(KeyCode.D, false);
            Assert.All(falling, f => Assert.True(f.Used && !f.gameObject.activeSelf && !f.PrimaryBlock.colliderActive));
        }

        [Fact]
        public void Cube_platforms_carry_the_character_up_their_stairs()
        {
            var game = PlaySteps.PlayAnyLevel(19); // w4_cube
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));
            Input.SetKey(KeyCode.D, true);
            Assert.True(Frames.RunUntil(() => game.Character.TouchingMapObject is CubePlatform, 600));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 1200));
            Input.SetKey(KeyCode.D, false);
            Assert.IsType<CubePlatform>(game.Character.TouchingMapObject);
        }
    }
}
