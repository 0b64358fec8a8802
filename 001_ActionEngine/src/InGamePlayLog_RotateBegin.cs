/*
 * Records the screen position where a rotation drag began and replays it by feeding that position
 * into DragController.OnBegin as a new touch.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_RotateBegin : InGamePlayLog
{
    public Vector2 pos_;
    public bool isResume_;

    public InGamePlayLog_RotateBegin(Vector2 pos, bool isResume) {
        pos_ = pos;
        isResume_ = isResume;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_RotateBegin".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeVector2ByInt16(result, pos_);
        EncodeBool(result, isResume_);
    }

    public override bool Play()
    {
        // Replay is refused when rotation control or drag control is locked, or when no rotation
        // is running and a new one can't be started.
        if (GameScene.instance.Character.IsRotateControlLocked || GameScene.instance.DragController.ControlLock.IsLocked || (!GameScene.instance.DragController.RotationController.IsRotating && !GameScene.instance.IsRotationStartable())) {
            return false;
        }

        // Clears any pending resume before the drag begins at the recorded position.
        GameScene.instance.DragController.RotationController.ReserveResume(false);
        GameScene.instance.DragController.OnBegin(new TouchEventData(pos_));

        return true;
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var pos = DecodeVector2ByInt16(bytes, ref startIdx);
        var isResume = DecodeBool(bytes, ref startIdx);

        return new InGamePlayLog_RotateBegin(pos, isResume) { time = time };
    }


    /// <summary>
    /// Reads the older layout that has no isResume byte and sets it to false; Rotate_Init installs
    /// this reader for the older log versions.
    /// </summary>
    public static InGamePlayLog Decode_000_to_002(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var pos = DecodeVector2ByInt16(bytes, ref startIdx);

        return new InGamePlayLog_RotateBegin(pos, false) { time = time };
    }

}
