/*
 * Builds and sends analytics events for a finished phase. LogPhaseResultEvent_Threaded exports the
 * in-game play log on the calling thread and compresses it to Base64 on a job thread. It then
 * returns to the main thread to build the dictionary from the scene, the phase result and the
 * optional appender, and logs it under "game".
 */
using System.Collections.Generic;
using Backpack;
using UnityEngine;

public static class GameLogUtility
{
    public static void LogPhaseResultEvent_Threaded(
        GameScene context,
        PhaseResult phaseResult,
        string logAction,
        System.Action<Dictionary<string, object>> logAppender = null)
    {
        // Only the encoding runs on the job thread; the export happens on the calling thread.
        var playLogData = InGamePlayLogger.Instance.Export();

        PuppyJobQueue.JobQueue.RunOnJobThread(() =>
        {
            string compressed = InGamePlayLogEncoder.EncodeCompressedBase64String(playLogData);

            PuppyJobQueue.JobQueue.RunOnMainThread(() =>
            {
                // The scene's parameters are read here, after encoding, so they reflect the scene
                // at that moment and not at the time of the call.
                var info = Log_MakeLogInfoBase(context);
                Log_AppendPhaseResult(info, phaseResult, compressed);

                // The appender runs after the base and result fields are added. Since
                // Dictionary.Add throws on duplicate keys, it must not add any of those keys
                // again.
                if (logAppender != null) logAppender(info);

                LogMediator.LogEvent("game", logAction, info);
            });
        });
    }

    /// <summary>
    /// Dictionary.Add throws on an existing key, so info must not already contain these keys. The
    /// base keys from Log_MakeLogInfoBase do not overlap with them. A null ingamePlayLogs is stored
    /// as null.
    /// </summary>
    public static void Log_AppendPhaseResult(Dictionary<string, object> info, PhaseResult result, string ingamePlayLogs = null)
    {
        info.Add("map_name", result.name);
        info.Add("phase_index", result.phaseIndex);
        info.Add("play_time", result.totalTime);
        info.Add("success", result.success);


        // Each pair is written as value/max, so 12 cookies out of 15 gives "12/15".
        info.Add("cookies", string.Format("{0}/{1}", result.cookieScore, result.maxCookieScore));
        info.Add("rotations", string.Format("{0}/{1}", result.rotation, result.maxRotation));
        info.Add("steps", string.Format("{0}/{1}", result.step, result.maxStep));
        info.Add("time", string.Format("{0}/{1}", result.time, result.maxTime));

        info.Add("ingame_play_logs", ingamePlayLogs);
    }

    public static Dictionary<string, object> Log_MakeLogInfoBase(GameScene context)
    {
        var ll = context.LevelParameters;
        var sp = context.SceneParameters;

        return new Dictionary<string, object>
        {
            { "level_id", ll.levelId.ToResourceIdentifier() },
            { "is_hard_mode", ll.isHardMode },
            { "is_cube_level", ll.playCubeLevel },
            { "is_hint", sp.playHint },
            { "mode", context.PlayModeRule.GetModeEnum().ToString() }
        };
    }
}
