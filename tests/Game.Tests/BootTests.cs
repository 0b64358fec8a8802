/*
 * Boots a new player through the login scene into the first level and checks that pausing writes
 * the local save. Each test calls GameBoot.Start first, so services, player state and the data
 * directory all come from that call.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    // Boot, login screen, tap to play, local save on pause.
    public class BootTests
    {
        [Fact]
        public void Boot_sets_up_the_services_and_a_new_player_taps_into_the_tutorial_level()
        {
            GameBoot.Start();
            Assert.Equal("LoginScene", GameBoot.Scene);
            Assert.NotNull(GameBoot.Resolve<GameManager>());
            Assert.NotNull(GameBoot.Resolve<DataManager>());
            Assert.False(GameBoot.Resolve<PremiumChecker>().IsPremiumVersion);
            var game = GameBoot.Player.GetService<PlayerGameService>();
            Assert.Equal(1, game.GetStayLevel());

            Assert.True(EventSystem.Click("touchScreen"));
            // Runs frames until the scene switches, for at most 900 frames, so a stalled load
            // fails the assertion instead of hanging the test.
            Assert.True(Frames.RunUntil(() => GameBoot.Scene == "GameScene", 900));
            Assert.Equal(1, GameScene.instance.LevelParameters.levelId.level);
        }

        [Fact]
        public void Pausing_the_app_writes_the_save_file()
        {
            GameBoot.Start();
            var file = Path.Combine(GameBoot.DataDir, "saved_game");
            // The file is deleted first, so the existence check can only pass if the pause itself
            // wrote it.
            File.Delete(file);
            PlayerLoop.SendApplicationPause(true);
            Assert.True(File.Exists(file));
        }
    }
}
