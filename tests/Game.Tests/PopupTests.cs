/*
 * Drives message popups through taps and the Escape key and checks what they record, run and
 * report when dismissed. Message builds a popup in the default or a given popup system, and Back
 * presses Escape and lets two frames pass so the stack can react. The tests cover the ok handler,
 * the back-key order across the overlay and scene systems with the final quit prompt, and the rule
 * that a popup ends exactly once.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Message popups, the popup stack on the back key, the popup system's error paths.
    public class PopupTests
    {
        static MessagePopupProp Message(string text, PopupSystem system = null)
        {
            // A null system is passed straight to Create, which the tests use to open in the
            // default system.
            return Popup<MessagePopup, MessagePopupProp>.Create(system).SetMessage(text);
        }

        static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            // Two frames let the key press be handled before the caller asserts.
            Frames.RunUntil(() => false, 2);
        }

        [Fact]
        public void A_message_popup_shows_its_text_and_its_ok_button_runs_the_handler_and_closes_it()
        {
            GameBoot.Start();
            var ok = 0;
            var prop = Message("Hello there").SetOk("Fine").SetOnOk(() => ok++).Open();
            Frames.RunUntil(() => false, 2);
            // The last entry of the recorded popup log holds the popup type, its message and the
            // ok label.
            Assert.Contains("MessagePopup: Hello there | Fine", Host.Boot.Popups[Host.Boot.Popups.Count - 1]);
            SocialTests.Press("okButton");
            Assert.Equal(1, ok);
            Assert.True(prop.Dismissed);
            Assert.Null(PopupSystem.Default.TopPopup);
        }

        [Fact]
        public void The_back_key_closes_overlay_popups_first_then_the_scenes_newest_then_asks_to_quit()
        {
            GameBoot.Start();
            var first = Message("first").Open();
            var second = Message("second").Open();
            var overlay = Message("overlay", PopupSystems.Overlay).Open();
            // A popup with a cancel action stays open on the back key.
            var sticky = Message("sticky", PopupSystems.Overlay).WithCancelButton().SetOnCancel(() => { }).Open();
            // The sticky popup sits on top of the overlay, so this back press reaches it and
            // leaves it open.
            Back();
            Assert.False(sticky.Dismissed);
            sticky.Dismiss();
            Back();
            Assert.True(overlay.Dismissed);
            Assert.False(second.Dismissed);
            Back();
            Assert.True(second.Dismissed);
            Assert.False(first.Dismissed);
            Back();
            Assert.True(first.Dismissed);
            Assert.Null(PopupSystem.Default.TopPopup);
            // With no popup left, the login scene's back action asks to quit.
            Back();
            // The quit prompt's text is the localized exit message.
            var quit = Assert.IsType<MessagePopup>(PopupSystem.Default.TopPopup);
            Assert.Equal(Locale.Text("popup.exit_game_msg"), quit.Prop.Message);
        }

        [Fact]
        public void Refused_ok_keeps_the_popup_and_a_destroyed_or_closed_popup_ends_once()
        {
            GameBoot.Start();
            var dismissed = 0;
            // An ok handler that returns false refuses the close, so the popup stays after the
            // press.
            var prop = Message("keep").SetOnOk(() => false).SetOnDismiss(() => dismissed++).Open();
            SocialTests.Press("okButton");
            Assert.False(prop.Dismissed);
            prop.Dismiss();
            // The second Dismiss must not fire the handler again, so the count stays at 1.
            prop.Dismiss();
            Assert.Equal(1, dismissed);
            // Gives the closed popup 20 frames to finish leaving before a new one is opened.
            Frames.RunUntil(() => false, 20);

            // A new prop reuses the closed view; destroying it while open counts as a dismissal.
            var again = Message("again").SetOnDismiss(() => dismissed++).Open();
            Assert.Same(prop.Popup, again.Popup);
            // Destroying the view while it is open ends the prop, fires its handler once and
            // leaves the system empty.
            Object.DestroyImmediate(again.Popup.gameObject);
            Assert.True(again.Dismissed);
            Assert.Equal(2, dismissed);
            Assert.Equal(0, PopupSystem.Default.PopupCount);
        }
    }
}
