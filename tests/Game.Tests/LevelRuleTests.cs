/*
 * Plays levels through the input and frame helpers and checks the rules seen on screen: a rotation
 * limit that opens a game over with a paid continue, a tutorial game over with no continue, boss
 * checkpoints and the boss intro, the ad-gated hint reload, the skippable intro and tutorial
 * chain, and cube pay-out. Each test boots or enters a level, drives it with drags, taps, held
 * keys or the F1 cheat, and polls state with Frames.RunUntil. Turn is the shared step that spends
 * exactly one rotation; the rotation tests call it the number of times the limit allows.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Cube level in play, boss intro and the checkpoint that hits the boss, hint button, intro cut scene and
    // tutorial levels 2-3, rotation-limit game over.
    public class LevelRuleTests
    {
        // One drag across the screen: the view turns to the next side.
        internal static void Turn(GameScene game)
        {
            // Waits until the character accepts rotation input and no turn is running, so the drag
            // is neither dropped nor merged into an earlier turn.
            Assert.True(Frames.RunUntil(() => game.Character.IsRotateInputable && !game.IsRotating, 300));
            // Drags left across 40% of the screen width; on a 1000-pixel-wide screen that is a
            // 400-pixel swipe.
            Assert.True(EventSystem.Drag("TouchControl", new Vector2(-Screen.width * 0.4f, 0), 20));
            // Blocks until the turn finishes, so a caller that counts turns always sees the
            // counter updated.
            Assert.True(Frames.RunUntil(() => !game.IsRotating, 300));
        }

        [Fact]
        public void Running_out_of_rotations_opens_the_game_over_whose_jewel_continue_adds_five_and_cancel_fails()
        {
            // The counter is fetched once and kept, so later reads of Limit and Remaining follow
            // the same object after the continue.
            var game = PlaySteps.Play(4);
            var rotations = game.FindOrCreateActionCounter<RotationPhaseActionCounter>();
            Assert.Equal(4, rotations.Limit); // path best 0 counts as 1; level 4's row: ceil(1 * 1.5 + 2)
            for (int i = 0; i < 4; i++)
            {
                // Checked before each turn, so the game over must not open early: it opens only
                // after the fourth turn uses up the limit.
                Assert.Null(PopupSystem.Default.FindPopup<GameOverPopup>());
                Turn(game);
            }
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameOverPopup>() != null, 120));

            // Jewels are granted so the continue can be bought, and the balance is read after the
            // grant so the later compare measures only the purchase.
            EconomyTests.Inventory.IncreaseJewel(100);
            var jewels = EconomyTests.Jewels;
            // The buy button asks for confirmation in a message popup; only its ok button pays and
            // closes the game over.
            Assert.True(PlaySteps.TapIn<GameOverPopup>("buyButton"));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<MessagePopup>() != null, 300));
            Assert.True(PlaySteps.TapIn<MessagePopup>("okButton"));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameOverPopup>() == null, 300));
            Assert.True(EconomyTests.Jewels < jewels);
            // The continue adds five to the limit, 4 + 5 = 9, and with 4 turns already used, 9 - 4
            // = 5 remain.
            Assert.Equal(9, rotations.Limit);
            Assert.Equal(5, rotations.Remaining);

            for (int i = 0; i < 5; i++)
            {
                Turn(game);
            }
            // The five extra turns use up the raised limit, so the game over opens a second time.
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameOverPopup>() != null, 120));
            Assert.True(PlaySteps.TapIn<GameOverPopup>("cancelButton"));
            Assert.True(Frames.RunUntil(() => game.State == GameState.STATE_OVER, 300));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 600));
            // Cancelling ends the game: the result is shown, yet level 4 is never marked
            // completed.
            Assert.NotEqual(LevelProgress.COMPLETED, GameBoot.Player.GetService<PlayerGameService>().GetLevelState(LevelId.WorldLevel(4)).progress);
        }

        [Fact]
        public void A_tutorial_level_out_of_rotations_offers_no_continue_and_cancel_fails_it()
        {
            // No intro tap here: the wait gives the intro up to 900 frames to hand over to the
            // first tutorial map.
            GameBoot.Start();
            Assert.True(EventSystem.Click("touchScreen"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance.ActiveMap.name == "tutorial_a1", 900));
            var game = GameScene.instance;
            var rotations = game.FindOrCreateActionCounter<RotationPhaseActionCounter>();
            // The limit is set after the map starts playing, so it is polled rather than read at
            // once.
            Assert.True(Frames.RunUntil(() => rotations.Limit == 8, 120)); // level 1's row: ceil(1 * 3 + 5)
            for (int i = 0; i < 8; i++)
            {
                Turn(game);
            }
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<GameOverPopup>() != null, 120));
            // Both continue routes, jewels and video, are checked as not touchable on a tutorial
            // level.
            Assert.False(EventSystem.IsTouchable(GameObject.Find("buyButton")));
            Assert.False(EventSystem.IsTouchable(GameObject.Find("adButton")));
            Assert.True(PlaySteps.TapIn<GameOverPopup>("cancelButton"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 900));
            Assert.NotEqual(LevelProgress.COMPLETED, GameBoot.Player.GetService<PlayerGameService>().GetLevelState(LevelId.WorldLevel(1)).progress);
        }

        [Fact]
        public void Each_checkpoint_of_the_boss_level_hits_the_boss_and_the_third_wins_it()
        {
            var game = PlaySteps.PlayBossLevel();
            // A boss level loads its boss map first, followed by two playing maps in this order.
            Assert.Equal(new[] { "w2_boss", "w2_a", "w2_b" }, game.MapSystem.Maps.ConvertAll(m => m.name).ToArray());
            var health = game.FindOrCreateActionCounter<BossScoreActionCounter>();
            // Input is held only once the character stands on ground, so the run starts from a
            // settled position.
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));

            // D stays held through all three maps and is released only after the result popup
            // shows.
            Input.SetKey(KeyCode.D, true);
            // The first checkpoint takes the boss from 3 to 2; two more bring it to 0, as asserted
            // after the win.
            Assert.True(Frames.RunUntil(() => health.BossHealth == 2, 1200));
            Assert.True(Frames.RunUntil(() => game.PhaseIndex == 1 && game.ActiveMap.name == "w2_a", 1200));
            // Each map's checkpoint is one more hit; the third brings the boss down and wins the level.
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 3000));
            Input.SetKey(KeyCode.D, false);
            Assert.Equal("w2_b", game.ActiveMap.name);
            Assert.Equal(0, health.BossHealth);
            // The player's health of 3 is asserted after the win.
            Assert.Equal(3, health.PlayerHealth);
            Assert.True(GameObject.Find("goNextButton").GetComponent<EvledorButton>().interactable); // cleared
        }

        [Fact]
        public void The_boss_intro_shows_the_warning_with_the_boss_name_and_holds_the_game_until_a_tap_skips_it()
        {
            var game = PlaySteps.StartBossLevel();
            // The warning's top text carries the world's boss name.
            Assert.Equal("Boss of world 2", GameObject.Find("BossWarning/topText").GetComponent<Text>().text);
            // A predicate that never holds makes this a plain wait of 60 frames, which shows that
            // the intro holds the game out of play on its own.
            Frames.RunUntil(() => false, 60);
            Assert.NotEqual(GameState.STATE_PLAY, game.State);
            Assert.True(EventSystem.Click("BossWarning"));
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 60));
            // The boss's timer starts full once the player can move.
            var timer = game.FindOrCreateActionCounter<BossTimeActionCounter>();
            Assert.Equal(timer.LimitTime, timer.RemainingTime);
            // After the tap, the warning's object is switched off within 120 frames.
            Assert.True(Frames.RunUntil(() => !BossWarning.Instance.gameObject.activeSelf, 120));
        }

        [Fact]
        public void The_hint_button_plays_a_rewarded_video_before_it_reloads_the_level_in_hint_play()
        {
            var game = PlaySteps.Play(4);
            // The failure flag is static, so finally resets it even when an assert throws, and
            // later tests then get working videos.
            try
            {
                RewardVideoHelper.makeAdFailed = true; // no video to be had: no hint
                // The hint button first asks for confirmation; the video is requested only after
                // ok.
                Assert.True(PlaySteps.Tap("HintButton/button"));
                Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<MessagePopup>() != null, 120));
                Assert.True(PlaySteps.TapIn<MessagePopup>("okButton"));
                // Waits 120 frames and then checks that the same scene instance stays, which
                // proves no reload happened when the video failed.
                Frames.RunUntil(() => false, 120);
                Assert.Same(game, GameScene.instance);
                // Clears whatever popups the failed video left, so the next tap finds only the new
                // confirmation.
                PopupSystem.Default.DismissAll();

                RewardVideoHelper.makeAdFailed = false;
                Assert.True(PlaySteps.Tap("HintButton/button"));
                Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<MessagePopup>() != null, 120));
                Assert.True(PlaySteps.TapIn<MessagePopup>("okButton"));
                // A new GameScene instance means the level was reloaded rather than resumed.
                Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance != game, 900));
                // The reloaded level runs under the hint play rule.
                Assert.IsType<HintModeRule>(GameScene.instance.PlayModeRule);
            }
            finally
            {
                RewardVideoHelper.makeAdFailed = false;
            }
        }

        [Fact]
        public void The_intro_cut_scene_skips_on_a_tap_and_the_tutorial_reaches_the_map_after_level_3()
        {
            GameBoot.Start();
            // Read before the tutorial so the end can show that the three tutorial plays leave the
            // heart count unchanged.
            var hearts = GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount();
            Assert.True(EventSystem.Click("touchScreen"));
            // The intro shows its letterbox; a tap on it, once it may be skipped, hands over to the level's map.
            Assert.True(Frames.RunUntil(() => Letterbox.Instance != null && Letterbox.Instance.CanSkip, 900));
            Assert.True(EventSystem.Click("Letterbox"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance.ActiveMap.name == "tutorial_a1", 60));
            // The letterbox hides within 60 frames of the handover.
            Assert.True(Frames.RunUntil(() => !Letterbox.Instance.Visible, 60));
            for (int level = 1; level <= 3; level++)
            {
                // The level number is checked per pass, so a map that failed to advance fails the
                // assert with its level in the message.
                Assert.True(Frames.RunUntil(() => PlaySteps.Playing() && GameScene.instance.LevelParameters.levelId.level == level, 900), "level " + level);
                Assert.True(GameScene.instance.LevelParameters.isTutorial);
                // Empties the recorded popup log before each win, so each pass sees only its own
                // popups.
                Host.Boot.Popups.Clear();
                Input.PressKey(KeyCode.F1); // the cheat key wins the level
                Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 900));
                Assert.True(PlaySteps.Tap("goNextButton")); // levels 2 and 3 start at once, without the map
            }
            // After level 3's next button the game leaves the tutorial and goes to the world map
            // scene.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene", 900));
            Assert.False(GameBoot.Player.GetService<PlayerGameService>().IsPlayingTutorial);
            Assert.Equal(hearts, GameBoot.Player.GetService<PlayerHeartService>().GetHeartCount());
        }

        [Fact]
        public void A_cube_level_played_through_pays_the_cubes_eaten_on_the_way()
        {
            GameBoot.Start();
            var service = GameBoot.Player.GetService<PlayerGameService>();
            // After the clear, level 4 is one of the current cube levels, which the next line
            // checks before the map taps it.
            service.__ClearLevels(5, false, false); // the map then shows world 1
            Assert.Contains(4, service.GetGameState().cubeLevels);
            GameBoot.Player.GetService<PlayerFlagService>().CubeLevelUnlockedHasPlayed = true;
            WorldMapTests.LoadMap();
            WorldMapTests.Tap(World3DScene.Instance.GetLevelObject(4), "display");
            WorldMapTests.Tap(WorldMapTests.WaitPopup<GameStartPopup>(), "startButton");
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 900));
            var game = GameScene.instance;
            // The cube count is read after the level starts, so the final compare counts only what
            // this play pays.
            var cubes = EconomyTests.Inventory.Cube.safeCount.Value;
            Assert.True(Frames.RunUntil(() => game.Character.IsActorGrounded, 120));
            Input.SetKey(KeyCode.D, true);
            // Holding D carries the character through the first map until the second one becomes
            // active.
            Assert.True(Frames.RunUntil(() => game.PhaseIndex == 1, 1200));
            Input.SetKey(KeyCode.D, false);
            // The first map's cookie score is the number of cubes eaten there; it must be above
            // zero for the check to mean anything.
            var eaten = game.MapSystem.Maps[0].CookieFlatObjectManager.CurrentScore;
            Assert.True(eaten > 0);
            Input.PressKey(KeyCode.F1); // the cheat key wins the second map
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 900));
            // The win pays exactly the eaten cubes: with 40 held and 7 eaten, the count becomes
            // 47.
            Assert.Equal(cubes + eaten, EconomyTests.Inventory.Cube.safeCount.Value);
            Assert.True(Frames.RunUntil(() => GameObject.Find("tagLabel/cubeLevel") != null, 600)); // the result's tag
        }
    }
}
