/*
 * Holds where the character stood when a move ended, with the camera angle and view type, and
 * replays it by putting the character at the same view-relative spot. Positions and angles are
 * taken relative to the logger's recorded start values and the replay's own start values, so the
 * log applies from a different starting place. Play returns false; replay goes through
 * Play_forMoveEnd, which the rotate-end record also uses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_Move_End : InGamePlayLog
{
    private Vector3 angle_;
    private ViewType viewType_;
    private IntCoord pos_;

    public InGamePlayLog_Move_End(Vector3 angle, ViewType viewType, IntCoord pos) {
        angle_ = angle;
        viewType_ = viewType;
        pos_ = pos;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_Move_End".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeVector3(result, angle_);
        EncodeInt(result, (int)viewType_);
        EncodeIntCoord(result, pos_);
    }

    public override bool Play()
    {
        return false;
    }

    public bool Play_forMoveEnd() {
        return Play_forMoveEnd(version, angle_, pos_);
    }

    public static bool Play_forMoveEnd(string version, Vector3 angle, IntCoord pos) {
        // For logs before VERSION_004, the first move end shifts startPos by the gap between the
        // character's live offset and the logged offset, so that later records line up.
        if (version.CompareTo(InGamePlayLogger.VERSION_004) < 0 && InGamePlayLogger.Instance.isFirstMoveEnd) {
            var ownPos = GameScene.instance.Character.WorldPosition - InGamePlayLogger.Instance.playStartPos;
            var toPos = pos - InGamePlayLogger.Instance.startPos;
            InGamePlayLogger.Instance.resetStartPos(InGamePlayLogger.Instance.startPos - (ownPos - toPos));
        }

        InGamePlayLogger.Instance.isFirstMoveEnd = false;

        var curViewType = GameScene.instance.ViewType;

        var relAngle = angle - InGamePlayLogger.Instance.startAngle;

        var ownViewPos = WorldPositionUtil.GetViewPos(GameScene.instance.Character.WorldPosition - InGamePlayLogger.Instance.playStartPos, curViewType);

        var relViewPos = WorldPositionUtil.GetViewPos(pos - InGamePlayLogger.Instance.startPos, ViewTypeUtil.GetViewTypeFrom(angle));

        // The character is moved only when the view-space positions differ.
        var needToMove = relViewPos != ownViewPos;

        // When the live and logged camera rotations from start differ, rotate over 0.1 and move in
        // the completion callback; the play start time has the same 0.1 added.
        if (ViewCamera.instance.angle - InGamePlayLogger.Instance.playStartAngle != angle - InGamePlayLogger.Instance.startAngle) {
            GameScene.instance.DragController.RotationController.RequestAutomaticRotation(relAngle, 0.1f, () => {
                if (needToMove) {
                    GameScene.instance.Character.MovePositionWithoutEvents((Vector3)((WorldPositionUtil.GetWorldPos(relViewPos, curViewType)) + InGamePlayLogger.Instance.playStartPos));
                }
            });
            InGamePlayLogger.Instance.AddPlayStartTime(0.1f);
        }
        else {
            if (needToMove) {
                GameScene.instance.Character.MovePositionWithoutEvents((Vector3)((WorldPositionUtil.GetWorldPos(relViewPos, curViewType)) + InGamePlayLogger.Instance.playStartPos));
            }
        }

        return true;
    }

    /// <summary>
    /// Reads time first, then the fields in the order OnEncode writes them.
    /// </summary>
    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var angle = DecodeVector3(bytes, ref startIdx);
        var viewType = (ViewType)DecodeInt(bytes, ref startIdx);
        var pos = DecodeIntCoord(bytes, ref startIdx);

        return new InGamePlayLog_Move_End(angle, viewType, pos){ time = time };
    }
}
