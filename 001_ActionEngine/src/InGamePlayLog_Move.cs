using System.Collections.Generic;

/// <summary>
/// A move of the character to a position, from logs recorded before moves were logged by their end
/// (InGamePlayLog_Move_End). Only decoded: replay follows the character's own moves, so Play does
/// nothing.
/// </summary>
public class InGamePlayLog_Move : InGamePlayLog
{
    private IntCoord pos_;

    public InGamePlayLog_Move(IntCoord pos)
    {
        pos_ = pos;
    }

    public override int GetTypeHash()
    {
        return "InGamePlayLog_Move".GetHashCode();
    }

    public override void OnEncode(List<byte> result)
    {
        EncodeIntCoord(result, pos_);
    }

    public static InGamePlayLog Decode(byte[] bytes, int startIdx)
    {
        var time = DecodeFloat(bytes, ref startIdx);
        var pos = DecodeIntCoord(bytes, ref startIdx);

        return new InGamePlayLog_Move(pos) { time = time };
    }
}
