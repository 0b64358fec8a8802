/*
 * Records the camera angle and character position at the end of a rotation and replays them
 * through the move-end logic, which realigns camera and character relative to the logged start
 * values.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_RotateEnd : InGamePlayLog
{
    private Vector3 angle_;
    private ViewType viewType_;
    private IntCoord pos_;

    public InGamePlayLog_RotateEnd(Vector3 angle, ViewType viewType, IntCoord pos) {
        angle_ = angle;
        viewType_ = viewType;
        pos_ = pos;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_RotateEnd".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeVector3(result, angle_);
        EncodeInt(result, (int)viewType_);
        EncodeIntCoord(result, pos_);
    }

    public override bool Play()
    {
        // While a rotation is still running the record can't apply yet, so it reports false.
        if (GameScene.instance.DragController.RotationController.IsRotating) {
            return false;
        }

        return InGamePlayLog_Move_End.Play_forMoveEnd(version, angle_, pos_);
    }

    /// <summary>
    /// Same byte layout as the move-end record: time, angle, view type, position.
    /// </summary>
    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var angle = DecodeVector3(bytes, ref startIdx);
        var viewType = (ViewType)DecodeInt(bytes, ref startIdx);
        var pos = DecodeIntCoord(bytes, ref startIdx);

        return new InGamePlayLog_RotateEnd(angle, viewType, pos) { time = time };
    }
}
