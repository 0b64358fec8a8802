using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Starting a level from its popup (heart check) and the level result, with the challenge rule's verdict.
    public class LevelTests
    {
        [Fact]
        public void The_start_popup_spends_a_heart_and_loads_the_level()
        {
            PlaySteps.ToStartPopupOf(4);
            var hearts = GameBoot.Player.GetService<PlayerHeartService>();
            var before = hearts.GetHeartCount();
            Assert.True(PlaySteps.Tap("startButton"));
            Assert.True(Frames.RunUntil(PlaySteps.Playing, 900));
            Assert.Equal(before - 1, hearts.GetHeartCount());
            var game = GameScene.instance;
            Assert.Equal(4, game.LevelParameters.levelId.level);
            Assert.False(game.LevelParameters.isTutorial);
            Assert.Equal(1, GameBoot.Player.GetService<PlayerGameService>().GetLevelState(LevelId.WorldLevel(4)).playCount);
        }

        [Fact]
        public void Without_hearts_the_start_opens_the_free_heart_or_the_no_heart_popup()
        {
            // free_heart_max_level is 5: the stay level 4 gets the free hearts offer.
            PlaySteps.ToStartPopupOf(4);
            PlaySteps.Console("ConsumeHeart 5");
            Assert.True(PlaySteps.Tap("startButton"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("FreeHeartPopup"), 120));
            Assert.Equal("WorldMapScene", GameBoot.Scene);
            Assert.Equal(0, GameBoot.Player.GetService<PlayerGameService>().GetLevelState(LevelId.WorldLevel(4)).playCount);

            Host.Boot.Popups.Clear();
            PlaySteps.Console("ClearLevel 5"); // stay level 6, above free_heart_max_level
            // The world map's news ("A cube level is now open!") comes first.
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameStartPopup") && EventSystem.IsTouchable(GameObject.Find("startButton"))
                || EventSystem.Click("okButton") && false, 900), string.Join(" / ", Host.Boot.Popups));
            Assert.Equal(6, GameBoot.Player.GetService<PlayerGameService>().GetStayLevel());
            Assert.True(PlaySteps.Tap("startButton"));
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("NoHeartPopup"), 120));
            Assert.Equal("WorldMapScene", GameBoot.Scene);
        }

        [Fact]
        public void Winning_saves_the_clear_opens_the_next_level_and_goes_back_to_the_map()
        {
            var game = PlaySteps.Play(4);
            var service = GameBoot.Player.GetService<PlayerGameService>();
            Assert.Equal(4, service.GetStayLevel());
            File.Delete(Path.Combine(GameBoot.DataDir, "saved_game"));
            GameBoot.Player.GetService<PlayerInventoryService>().IncreaseCube(200); // enough for a prize machine spin

            Input.PressKey(KeyCode.F1); // the cheat key wins the level
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 900));
            // The result offers the spin: its gacha panel plays its action.
            var gachaPanel = PopupSystem.Default.FindPopup<GameResultPopup>().GetComponentsInChildren<GachaPanel>(true)[0];
            Assert.True(Frames.RunUntil(gachaPanel.IsVisible, 300));
            Assert.Equal(GameState.STATE_OVER, game.State);
            var level = service.GetLevelState(LevelId.WorldLevel(4));
            Assert.Equal(LevelProgress.COMPLETED, level.progress);
            Assert.True(level.bestScore > 0);
            // The challenge rule judged the phase from its results: no cookie eaten, no trophy.
            Assert.False(level.GetChallengeStates().IsSet(0.GetPhaseSuccessFlag()));
            Assert.Equal(5, service.GetStayLevel());
            Assert.True(File.Exists(Path.Combine(GameBoot.DataDir, "saved_game")));

            Assert.True(PlaySteps.Tap("goNextButton"));
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "WorldMapScene", 900));
        }

        [Fact]
        public void Losing_shows_the_result_but_leaves_the_level_uncleared()
        {
            var game = PlaySteps.Play(4);
            Input.PressKey(KeyCode.F2); // the cheat key loses the level
            Assert.True(Frames.RunUntil(() => game.State == GameState.STATE_OVER, 120));
            var service = GameBoot.Player.GetService<PlayerGameService>();
            Assert.NotEqual(LevelProgress.COMPLETED, service.GetLevelState(LevelId.WorldLevel(4)).progress);
            Assert.Equal(4, service.GetStayLevel());
            Assert.True(Frames.RunUntil(() => PlaySteps.Shown("GameResultPopup"), 600)); // the failure result
        }
    }
}
