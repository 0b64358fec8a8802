/*
 * Records that the VJump skill control was hidden and replays it by hiding VJumpSkillControl; only
 * the time is stored, so OnEncode writes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_Skill_VJumpHide : InGamePlayLog
{
    public InGamePlayLog_Skill_VJumpHide() {
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_Skill_VJumpHide".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
    }

    /// <summary>
    /// Hiding has no precondition, so this always reports success.
    /// </summary>
    public override bool Play()
    {
        GameScene.instance.SkillControls.Hide<VJumpSkillControl>();

        return true;
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);

        return new InGamePlayLog_Skill_VJumpHide() { time = time };
    }
}
