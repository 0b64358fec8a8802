/*
 * Registers decoders for the five jump-skill records (show, hide, touch down, move, up) in the
 * shared table, keyed by the hash of each type name, the same value each record's GetTypeHash
 * returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_Jump_Init
{
    /// <summary>
    /// Assigning through the indexer replaces any decoder already stored under the same key.
    /// </summary>
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_Skill_JumpShow".GetHashCode()] = InGamePlayLog_Skill_JumpShow.Decode;
        decodeFuncDict["InGamePlayLog_Skill_JumpHide".GetHashCode()] = InGamePlayLog_Skill_JumpHide.Decode;
        decodeFuncDict["InGamePlayLog_Skill_JumpTouchDown".GetHashCode()] = InGamePlayLog_Skill_JumpTouchDown.Decode;
        decodeFuncDict["InGamePlayLog_Skill_JumpTouchMove".GetHashCode()] = InGamePlayLog_Skill_JumpTouchMove.Decode;
        decodeFuncDict["InGamePlayLog_Skill_JumpTouchUp".GetHashCode()] = InGamePlayLog_Skill_JumpTouchUp.Decode;
    }
}
