using Xunit;

namespace Game.Tests
{
    // Job 22: skills and their items in a level.
    public class SkillTests
    {
        [Fact]
        public void A_skill_button_with_no_stock_opens_the_shop_and_with_stock_shows_its_control()
        {
            var game = PlaySteps.Play(4);
            Assert.True(Frames.RunUntil(() => game.Character.IsSkillInputable, 120));
            var jump = game.SkillControls.Find<JumpSkillControl>();

            Assert.True(PlaySteps.Tap("JumpSkillItem/button"));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<ShopPopup>() != null, 60));
            Assert.False(jump.IsVisible);
            PopupSystem.Default.DismissAll();

            GameBoot.Player.GetService<PlayerInventoryService>().IncreaseItem("jump", 2);
            Assert.True(PlaySteps.Tap("JumpSkillItem/button"));
            Assert.True(Frames.RunUntil(() => jump.IsVisible, 60));
            Assert.Null(PopupSystem.Default.FindPopup<ShopPopup>());
        }
    }
}
