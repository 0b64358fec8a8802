/*
 * Records the screen position of a touch starting on the teleport skill control and replays it by
 * passing that position to the control's OnTouchDown.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_Skill_TeleportTouchDown : InGamePlayLog
{
    private Vector2 pos_;

    public InGamePlayLog_Skill_TeleportTouchDown(Vector2 pos) {
        pos_ = pos;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_Skill_TeleportTouchDown".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeVector2ByInt16(result, pos_);
    }

    public override bool Play()
    {
        GameScene.instance.SkillControls.Find<TeleportSkillControl>().OnTouchDown(pos_);

        return true;
    }

    /// <summary>
    /// Reads the time, then the position in the same Int16-based encoding that OnEncode uses.
    /// </summary>
    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);
        var pos = DecodeVector2ByInt16(bytes, ref startIdx);

        return new InGamePlayLog_Skill_TeleportTouchDown(pos) { time = time };
    }
}
