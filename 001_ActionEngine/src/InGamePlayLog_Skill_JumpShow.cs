/*
 * Records that the jump skill control was shown; only the time is stored, so OnEncode writes
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGamePlayLog_Skill_JumpShow : InGamePlayLog
{
    public InGamePlayLog_Skill_JumpShow() {
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_Skill_JumpShow".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
    }

    public override bool Play()
    {
        // Replay is refused, returning false, while the character can't take skill input.
        if (!GameScene.instance.Character.IsSkillInputable) {
            return false;
        }

        GameScene.instance.SkillControls.Show<JumpSkillControl>();

        return true;
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx) {
        var time = DecodeFloat(bytes, ref startIdx);

        return new InGamePlayLog_Skill_JumpShow() { time = time };
    }
}
