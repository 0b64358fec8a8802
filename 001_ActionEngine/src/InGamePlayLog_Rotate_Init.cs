/*
 * Fills the decoder table for the four rotation records. Init installs the current layouts;
 * Init_old, Init_001 and Init_002 each overwrite only the begin and finish entries with readers
 * for older layouts, so the update and end decoders always come from Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InGamePlayLog_Rotate_Init
{
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_RotateBegin".GetHashCode()] = InGamePlayLog_RotateBegin.Decode;
        decodeFuncDict["InGamePlayLog_RotateUpdate".GetHashCode()] = InGamePlayLog_RotateUpdate.Decode;
        decodeFuncDict["InGamePlayLog_RotateFinish".GetHashCode()] = InGamePlayLog_RotateFinish.Decode;
        decodeFuncDict["InGamePlayLog_RotateEnd".GetHashCode()] = InGamePlayLog_RotateEnd.Decode;
    }

    /// <summary>
    /// Oldest layout: the finish record carries only its angle.
    /// </summary>
    public static void Init_old(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_RotateBegin".GetHashCode()] = InGamePlayLog_RotateBegin.Decode_000_to_002;
        decodeFuncDict["InGamePlayLog_RotateFinish".GetHashCode()] = InGamePlayLog_RotateFinish.Decode_old;
    }

    public static void Init_001(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_RotateBegin".GetHashCode()] = InGamePlayLog_RotateBegin.Decode_000_to_002;
        decodeFuncDict["InGamePlayLog_RotateFinish".GetHashCode()] = InGamePlayLog_RotateFinish.Decode_001_to_002;
    }

    /// <summary>
    /// Same pair as Init_001: the begin reader without isResume and the finish reader without
    /// origin.
    /// </summary>
    public static void Init_002(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict) {
        decodeFuncDict["InGamePlayLog_RotateBegin".GetHashCode()] = InGamePlayLog_RotateBegin.Decode_000_to_002;
        decodeFuncDict["InGamePlayLog_RotateFinish".GetHashCode()] = InGamePlayLog_RotateFinish.Decode_001_to_002;
    }
}
