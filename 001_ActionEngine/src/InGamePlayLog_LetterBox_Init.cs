/*
 * Registers the letterbox-skip decoder under the hash of its type name, replacing any earlier
 * entry.
 */
using System;
using System.Collections.Generic;

public class InGamePlayLog_LetterBox_Init
{
    public static void Init(Dictionary<int, Func<byte[], int, InGamePlayLog>> decodeFuncDict)
    {
        decodeFuncDict["InGamePlayLog_UI_LetterBoxSkip".GetHashCode()] = InGamePlayLog_UI_LetterBoxSkip.Decode;
    }
}
