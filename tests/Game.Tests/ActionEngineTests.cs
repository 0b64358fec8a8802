/*
 * Drives game-side animation and logging through the simulated frame loop: each test boots the
 * game with GameBoot.Start, advances frames with Frames.RunUntil and then checks transforms,
 * canvas alpha or run state. The first test plays the result popup's tag label script normally,
 * killed partway and under a zero time scale; the second builds a JSON action script from values
 * and plays and kills it; the third exports a play log and round-trips it through the compressed
 * base64 encoder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ActionEngine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // AEX sequences over frames and their kill, JSON action scripts, play logs.
    public class ActionEngineTests
    {
        // The tag label's runner as a result popup holds it (its script name is serialized).
        static ActionBase TagLabelAction(out Transform label, out CanvasGroup group)
        {
            var go = new GameObject("tagLabel");
            group = go.AddComponent<CanvasGroup>();
            // The label starts inactive so that the check right after Play proves the script's
            // first step activates it.
            go.SetActive(false);
            label = go.transform;
            var runner = new GameObject("runner").AddComponent<AEScriptRunner>();
            // The runner is built in code, so its private script field is set by reflection;
            // Create then builds the action with $tag_label_tr bound to the label.
            typeof(AEScriptRunner).GetField("script", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(runner, "GameResultTagLabelAEX");
            return runner.Create(new Dictionary<string, object> { { "$tag_label_tr", label } });
        }

        [Fact]
        public void An_AEX_sequence_runs_its_steps_in_order_over_frames_and_a_kill_stops_the_rest()
        {
            GameBoot.Start();
            Transform label;
            CanvasGroup group;
            // The assertions below run before any frame, so the first step must be applied
            // synchronously by Play.
            var run = AE.Play(TagLabelAction(out label, out group));
            // The first script step shows the label, enlarged and transparent.
            Assert.True(label.gameObject.activeSelf);
            Assert.Equal(0f, group.alpha, 2);
            Assert.Equal(1.2f, label.localScale.x, 2);
            // A condition that never holds makes RunUntil advance the full 12 frames, leaving the
            // label mid-animation and already grown beyond its starting 1.2.
            Frames.RunUntil(() => false, 12);
            Assert.InRange(label.localScale.x, 1.21f, 1.3f);
            // Waits up to 60 frames for the run to leave Running, then checks the end values the
            // script settles on.
            Assert.True(Frames.RunUntil(() => run.State != ActionInstance.InstanceState.Running, 60));
            Assert.Equal(1f, group.alpha, 2);
            Assert.Equal(1f, label.localScale.x, 2);

            run = AE.Play(TagLabelAction(out label, out group));
            Frames.RunUntil(() => false, 6);
            run.Kill();
            // The scale is captured right after Kill; if 60 more frames leave it unchanged and
            // alpha is still under 1, the rest of the script never ran.
            var scale = label.localScale.x;
            Frames.RunUntil(() => false, 60);
            Assert.NotEqual(ActionInstance.InstanceState.Running, run.State);
            Assert.Equal(scale, label.localScale.x);
            Assert.True(group.alpha < 1f);

            // Paused game time holds a scaled play; an unscaled one runs on.
            Time.timeScale = 0f;
            try
            {
                // Both calls write to the same label and group, so label now refers to the
                // unscaled play's object; its scale back at 1 shows that run finished while the
                // scaled one stayed Running.
                run = AE.Play(TagLabelAction(out label, out group));
                var unscaled = AE.PlayUnscaled(TagLabelAction(out label, out group));
                Frames.RunUntil(() => false, 60);
                Assert.Equal(ActionInstance.InstanceState.Running, run.State);
                Assert.NotEqual(ActionInstance.InstanceState.Running, unscaled.State);
                Assert.Equal(1f, label.localScale.x, 2);
            }
            finally
            {
                // Time.timeScale is global, so it is restored even when an assertion fails; left
                // at 0 it would hold scaled plays in later tests.
                Time.timeScale = 1f;
            }
        }

        [Fact]
        public void A_JSON_action_script_tweens_its_target_and_a_kill_stops_it()
        {
            GameBoot.Start();
            var icon = new GameObject("icon").transform;
            // self binds the target object, and $big_val and $normal_val fill the script's
            // placeholders; 1.5 and 1 match the later checks of a peak above 1.49 and a final
            // scale of 1.
            var values = new Dictionary<string, object> { { "self", icon.gameObject }, { "$big_val", 1.5 }, { "$normal_val", 1 } };
            // load combines the stored action_icon_wave script with the values into an action, and
            // Play starts it.
            var wave = ActionConverter.load(ActionManager.Get("action_icon_wave"), values).Play();
            Assert.True(Frames.RunUntil(() => icon.localScale.x > 1.49f, 10));
            Assert.True(Frames.RunUntil(() => !wave.IsPlaying(), 30));
            Assert.Equal(1f, icon.localScale.x, 3);

            wave = ActionConverter.load(ActionManager.Get("action_icon_wave"), values).Play();
            Frames.RunUntil(() => false, 3);
            wave.Kill();
            // The scale read right after Kill must stay unchanged for 30 more frames, so a killed
            // tween stops where it is.
            var scale = icon.localScale.x;
            Frames.RunUntil(() => false, 30);
            Assert.Equal(scale, icon.localScale.x);
        }

        [Fact]
        public void A_play_log_exported_by_the_logger_decodes_back_entry_for_entry()
        {
            GameBoot.Start();
            var logger = InGamePlayLogger.Instance;
            // Reset empties the logger first, so Export holds only the six entries added below.
            logger.Reset();
            logger.startPos = new IntCoord(1, 2, 3);
            logger.AddLog(new InGamePlayLog_RotateBegin(new Vector2(120f, 40f), false));
            // The second entry is logged 30 frames after the first; its decoded time is expected
            // to be 0.5, that is 30 frames at 1/60 s each.
            Frames.RunUntil(() => false, 30);
            logger.AddLog(new InGamePlayLog_RotateUpdate(new Vector2(3f, 0f), new Vector2(1f, 0f), 0.016f));
            logger.AddLog(new InGamePlayLog_RotateFinish(false, new Vector3(10f, 90f, 0f), Vector3.zero));
            logger.AddLog(new InGamePlayLog_RotateEnd(new Vector3(10f, 90f, 0f), ViewType.RIGHT, new IntCoord(1, 2, 3)));
            logger.AddLog(new InGamePlayLog_Skill_JumpTouchDown(new Vector2(5f, 6f)));
            logger.AddLog(new InGamePlayLog_UI_LetterBoxSkip());

            var data = logger.Export();
            var text = InGamePlayLogEncoder.EncodeCompressedBase64String(data);
            var back = InGamePlayLogEncoder.DecodeCompressedBase64String(text);
            Assert.Equal(InGamePlayLogger.VERSION_004, back.version);
            Assert.Equal(data.startPos, back.startPos);
            // Comparing the sequences of entry types checks both the count and the order of the
            // entries.
            Assert.Equal(data.logs.Select(x => x.GetType()), back.logs.Select(x => x.GetType()));
            Assert.Equal(0.5f, back.logs[1].time, 3);
            Assert.Equal(new Vector2(120f, 40f), ((InGamePlayLog_RotateBegin)back.logs[0]).pos_);
            // Re-encoding the decoded data must give the identical string, so the round trip
            // neither loses nor reorders anything.
            Assert.Equal(text, InGamePlayLogEncoder.EncodeCompressedBase64String(back));
        }
    }
}
