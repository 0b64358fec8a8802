/*
 * Registers decoders for the three VJump skill records (show, hide, touch down) under the hash of
 * each type name, matching each record's GetTypeHash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_VJump_Init
{
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_Skill_VJumpShow".GetHashCode()] = InGamePlayLog_Skill_VJumpShow.Decode;
        decodeFuncDict["InGamePlayLog_Skill_VJumpHide".GetHashCode()] = InGamePlayLog_Skill_VJumpHide.Decode;
        decodeFuncDict["InGamePlayLog_Skill_VJumpTouchDown".GetHashCode()] = InGamePlayLog_Skill_VJumpTouchDown.Decode;
    }
}
