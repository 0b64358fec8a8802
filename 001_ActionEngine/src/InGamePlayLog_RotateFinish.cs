/*
 * Records the release of a rotation drag (whether it was cancelled, the target angle and the
 * origin angle) and replays it through DragController.EndDrag. How the angle is applied depends on
 * the log's version, and the three Decode methods read the three byte layouts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_RotateFinish : InGamePlayLog
{
    private bool toCancel_;
    private Vector3 rot_;
    private Vector3 origin_;

    public InGamePlayLog_RotateFinish(bool toCancel, Vector3 rot, Vector3 origin) {
        toCancel_ = toCancel;
        rot_ = rot;
        origin_ = origin;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_RotateFinish".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeBool(result, toCancel_);
        EncodeVector3(result, rot_);
        EncodeVector3(result, origin_);
    }

    public override bool Play()
    {
        if (GameScene.instance.Character.IsRotateControlLocked) {
            return false;
        }

        // For a cancelled drag the cancel state is set before EndDrag runs.
        if (toCancel_) {
            GameScene.instance.DragController.SetCancelState(true, true);
        }

        // Oldest logs: the recorded angle is passed unchanged.
        if (version == InGamePlayLogger.VERSION_OLD) {
            GameScene.instance.DragController.EndDrag(rot_);
        }
        else if (version.CompareTo(InGamePlayLogger.VERSION_003) < 0) {
            GameScene.instance.DragController.EndDrag(ViewCamera.instance.angle);
        }
        else {
            // From VERSION_003 both origin and target are rebased: subtract the recording's
            // startAngle, add the replay's playStartAngle. Example: rot 90, startAngle 30,
            // playStartAngle 0 gives 60.
            GameScene.instance.DragController.SetOriginAngle(origin_ - InGamePlayLogger.Instance.startAngle + InGamePlayLogger.Instance.playStartAngle);

            GameScene.instance.DragController.EndDrag(rot_ - InGamePlayLogger.Instance.startAngle + InGamePlayLogger.Instance.playStartAngle);
        }

        return true;
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var toCancel = DecodeBool(bytes, ref startIdx);
        var toAngle = DecodeVector3(bytes, ref startIdx);
        var origin = DecodeVector3(bytes, ref startIdx);

        return new InGamePlayLog_RotateFinish(toCancel, toAngle, origin) { time = time };
    }


    /// <summary>
    /// Layout without origin; origin is set to zero.
    /// </summary>
    public static InGamePlayLog Decode_001_to_002(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var toCancel = DecodeBool(bytes, ref startIdx);
        var toAngle = DecodeVector3(bytes, ref startIdx);

        return new InGamePlayLog_RotateFinish(toCancel, toAngle, Vector3.zero) { time = time };
    }

    /// <summary>
    /// Layout with only time and angle; cancel is false and origin zero.
    /// </summary>
    public static InGamePlayLog Decode_old(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var toAngle = DecodeVector3(bytes, ref startIdx);

        return new InGamePlayLog_RotateFinish(false, toAngle, Vector3.zero) { time = time };
    }
}
