/*
 * Records a skip of the letterbox sequence and replays it by calling Letterbox.Instance.Skip; only
 * the time is stored, so OnEncode writes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGamePlayLog_UI_LetterBoxSkip : InGamePlayLog
{
    public InGamePlayLog_UI_LetterBoxSkip()
    {
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_UI_LetterBoxSkip".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
    }

    public override bool Play()
    {
        // With no letterbox visible there is nothing to skip, so replay reports false.
        if (!Letterbox.Instance.Visible)
        {
            return false;
        }

        Letterbox.Instance.Skip();
        return true;
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx)
    {
        var time = DecodeFloat(bytes, ref startIdx);

        return new InGamePlayLog_UI_LetterBoxSkip() { time = time };
    }
}
