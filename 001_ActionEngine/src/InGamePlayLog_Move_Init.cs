/*
 * Registers the move and move-end decoders under the hashes of their type names, replacing any
 * entries already there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_Move_Init
{
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_Move".GetHashCode()] = InGamePlayLog_Move.Decode;
        decodeFuncDict["InGamePlayLog_Move_End".GetHashCode()] = InGamePlayLog_Move_End.Decode;
    }
}
