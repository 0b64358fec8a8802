/*
 * Registers decoders for the five teleport-skill records (show, hide, touch down, move, up) under
 * the hash of each type name, the same value each record's GetTypeHash returns, so a stored hash
 * selects the matching Decode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_Teleport_Init
{
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_Skill_TeleportShow".GetHashCode()] = InGamePlayLog_Skill_TeleportShow.Decode;
        decodeFuncDict["InGamePlayLog_Skill_TeleportHide".GetHashCode()] = InGamePlayLog_Skill_TeleportHide.Decode;
        decodeFuncDict["InGamePlayLog_Skill_TeleportTouchDown".GetHashCode()] = InGamePlayLog_Skill_TeleportTouchDown.Decode;
        decodeFuncDict["InGamePlayLog_Skill_TeleportTouchMove".GetHashCode()] = InGamePlayLog_Skill_TeleportTouchMove.Decode;
        decodeFuncDict["InGamePlayLog_Skill_TeleportTouchUp".GetHashCode()] = InGamePlayLog_Skill_TeleportTouchUp.Decode;
    }
}
