/*
 * Plays level 4 and drives its input. Horizontal drags on TouchControl turn the view, and skill
 * buttons act according to the stock of their item. Each action first waits until the character
 * accepts that kind of input, so a gesture is never sent while it would be ignored.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Turning the view by dragging, and skills with their items in a level.
    public class SkillTests
    {
        [Fact]
        public void Dragging_across_the_screen_turns_the_view_to_the_next_side()
        {
            var game = PlaySteps.Play(4);
            Assert.True(Frames.RunUntil(() => game.Character.IsRotateInputable, 120));
            Assert.Equal(ViewType.FRONT, game.ViewType);
            // The rotation count is read before the drag, so the check is of an increase by one,
            // not of an absolute value.
            var rotations = game.FindOrCreateActionCounter<ActionEngine.RotationPhaseActionCounter>().Count;

            // Drags left by 40% of the screen width, with 20 as its last argument, then waits for
            // the rotation to end.
            Assert.True(UnityEngine.EventSystems.EventSystem.Drag("TouchControl", new UnityEngine.Vector2(-Screen.width * 0.4f, 0), 20));
            Assert.True(Frames.RunUntil(() => !game.IsRotating, 300));
            Assert.NotEqual(ViewType.FRONT, game.ViewType);
            Assert.Equal(rotations + 1, game.FindOrCreateActionCounter<ActionEngine.RotationPhaseActionCounter>().Count);

            // A short flick the same way turns one side further: its speed is this drag's own, not measured from the last.
            var view = game.ViewType;
            Assert.True(Frames.RunUntil(() => game.Character.IsRotateInputable, 120));
            // A drag of only 5% of the width with 1 as its last argument still turns the view once
            // more.
            Assert.True(UnityEngine.EventSystems.EventSystem.Drag("TouchControl", new UnityEngine.Vector2(-Screen.width * 0.05f, 0), 1));
            Assert.True(Frames.RunUntil(() => !game.IsRotating, 300));
            Assert.NotEqual(view, game.ViewType);
        }

        [Fact]
        public void A_skill_button_with_no_stock_opens_the_shop_and_with_stock_shows_its_control()
        {
            var game = PlaySteps.Play(4);
            Assert.True(Frames.RunUntil(() => game.Character.IsSkillInputable, 120));
            var jump = game.SkillControls.Find<JumpSkillControl>();

            Assert.True(PlaySteps.Tap("JumpSkillItem/button"));
            Assert.True(Frames.RunUntil(() => PopupSystem.Default.FindPopup<ShopPopup>() != null, 60));
            // Tapping with no stock opens the shop instead, and the jump control stays hidden.
            Assert.False(jump.IsVisible);
            PopupSystem.Default.DismissAll();

            // With two jump items in stock, the same tap shows the control and opens no shop.
            GameBoot.Player.GetService<PlayerInventoryService>().IncreaseItem("jump", 2);
            Assert.True(PlaySteps.Tap("JumpSkillItem/button"));
            Assert.True(Frames.RunUntil(() => jump.IsVisible, 60));
            Assert.Null(PopupSystem.Default.FindPopup<ShopPopup>());
        }
    }
}
