using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the inputs of the current phase as InGamePlayLog entries, timed from the last Reset.
/// start* is where the recorded session started; playStart* is where a replay of it started, and
/// the entries' Play rebases recorded angles and positions from the one onto the other.
/// </summary>
public class InGamePlayLogger
{
    // Log format versions; strings that compare in release order. Logs without a version are
    // VERSION_OLD.
    public const string VERSION_OLD = "000";
    public const string VERSION_003 = "003";
    public const string VERSION_004 = "004";

    static InGamePlayLogger instance_;

    public static InGamePlayLogger Instance
    {
        get
        {
            if (instance_ == null) {
                instance_ = new InGamePlayLogger();
            }
            return instance_;
        }
    }

    public ViewType startViewType;
    public Vector3 startAngle;
    public IntCoord startPos;

    public Vector3 playStartAngle;
    public IntCoord playStartPos;

    /// <summary>
    /// True until the first move end of a replay has been played.
    /// </summary>
    public bool isFirstMoveEnd = true;

    private readonly List<InGamePlayLog> logs_ = new List<InGamePlayLog>();
    private float startTime_;
    private float playStartTime_;

    /// <summary>
    /// Stamps the entry with the time since Reset and the current version, and keeps it.
    /// </summary>
    public void AddLog(InGamePlayLog log)
    {
        log.time = Time.time - startTime_;
        log.version = VERSION_004;
        logs_.Add(log);
    }

    /// <summary>
    /// Pushes the replay clock back by seconds, so the entries after a replay-only pause keep their
    /// spacing.
    /// </summary>
    public void AddPlayStartTime(float seconds)
    {
        playStartTime_ += seconds;
    }

    public void resetStartPos(IntCoord pos)
    {
        startPos = pos;
    }

    /// <summary>
    /// A copy of the session so far, safe to encode on another thread.
    /// </summary>
    public InGamePlayLogExportData Export()
    {
        return new InGamePlayLogExportData {
            startViewType = startViewType,
            startAngle = startAngle,
            startPos = startPos,
            logs = new List<InGamePlayLog>(logs_),
            version = VERSION_004,
        };
    }

    /// <summary>
    /// Drops the entries and starts a new session now, from the game scene's current view, camera
    /// angle and character position when a game is running.
    /// </summary>
    public void Reset()
    {
        logs_.Clear();
        startTime_ = Time.time;
        playStartTime_ = Time.time;
        isFirstMoveEnd = true;

        var scene = GameScene.instance;
        if (scene != null && scene.Character != null) {
            startViewType = scene.ViewType;
            startPos = scene.Character.WorldPosition;
        }
        if (ViewCamera.instance != null) {
            startAngle = ViewCamera.instance.angle;
        }
    }
}
