/*
 * Records one step of a rotation drag (the pointer delta, the change in that delta and the time
 * span it covers) and replays it through DragController.UpdateRotation_ForInGamePlayLog, returning
 * that call's result.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_RotateUpdate : InGamePlayLog
{
    private Vector2 deltaPos_;
    private Vector2 delta_DeltaPos_;
    private float dtForDeltaPos_;

    public InGamePlayLog_RotateUpdate(Vector2 deltaPos, Vector2 delta_DeltaPos, float dtForDeltaPos) {
        deltaPos_ = deltaPos;
        delta_DeltaPos_ = delta_DeltaPos;
        dtForDeltaPos_ = dtForDeltaPos;
    }

    /// <summary>
    /// Read-only access to the recorded delta; Play(Vector2) accepts a replacement for it.
    /// </summary>
    public Vector2 deltaPos { get { return deltaPos_; } }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_RotateUpdate".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeVector2(result, deltaPos_);
        EncodeVector2(result, delta_DeltaPos_);
        EncodeFloat(result, dtForDeltaPos_);
    }

    public override bool Play()
    {
        if (GameScene.instance.Character.IsRotateControlLocked) {
            return false;
        }

        return GameScene.instance.DragController.UpdateRotation_ForInGamePlayLog(deltaPos_, delta_DeltaPos_, dtForDeltaPos_);
    }

    /// <summary>
    /// Replays with a delta supplied by the caller instead of the recorded one and, unlike Play(),
    /// skips the rotate-lock check.
    /// </summary>
    public bool Play(Vector2 dp) {
        return GameScene.instance.DragController.UpdateRotation_ForInGamePlayLog(dp, delta_DeltaPos_, dtForDeltaPos_);
    }

    /// <summary>
    /// Reads time, then the fields in OnEncode order.
    /// </summary>
    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var deltaPos = DecodeVector2(bytes, ref startIdx);
        var delta_deltaPos = DecodeVector2(bytes, ref startIdx);
        var dtForDeltaPos = DecodeFloat(bytes, ref startIdx);
        return new InGamePlayLog_RotateUpdate(deltaPos, delta_deltaPos, dtForDeltaPos){ time = time };
    }
}
