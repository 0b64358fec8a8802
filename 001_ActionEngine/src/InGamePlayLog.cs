using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One recorded input of a play session, replayed by Play. Encoded as: type hash (int), length of
/// the rest (int), time (float), then the fields OnEncode writes. Numbers are little-endian; a
/// subclass's static Decode(bytes, startIdx) starts at the time.
/// </summary>
public abstract class InGamePlayLog
{
    /// <summary>
    /// Seconds since the logger was reset when the entry was added.
    /// </summary>
    public float time;

    /// <summary>
    /// Format version of the log this entry belongs to (InGamePlayLogger.VERSION_*).
    /// </summary>
    public string version = InGamePlayLogger.VERSION_004;

    /// <summary>
    /// Key of the entry's decoder in the decode tables.
    /// </summary>
    public virtual int GetTypeHash()
    {
        return GetType().Name.GetHashCode();
    }

    /// <summary>
    /// Writes the entry's own fields, in the order its Decode reads them.
    /// </summary>
    public virtual void OnEncode(List<byte> result)
    {
    }

    /// <summary>
    /// Replays the entry; false when it cannot be replayed now.
    /// </summary>
    public virtual bool Play()
    {
        return false;
    }

    public void Encode(List<byte> result)
    {
        EncodeInt(result, GetTypeHash());
        int lengthIdx = result.Count;
        EncodeInt(result, 0);
        int start = result.Count;
        EncodeFloat(result, time);
        OnEncode(result);
        int length = result.Count - start;
        for (int i = 0; i < 4; ++i) {
            result[lengthIdx + i] = (byte)(length >> (8 * i));
        }
    }

    public static void EncodeBool(List<byte> result, bool value)
    {
        result.Add(value ? (byte)1 : (byte)0);
    }

    public static void EncodeInt(List<byte> result, int value)
    {
        result.Add((byte)value);
        result.Add((byte)(value >> 8));
        result.Add((byte)(value >> 16));
        result.Add((byte)(value >> 24));
    }

    public static void EncodeFloat(List<byte> result, float value)
    {
        EncodeInt(result, BitConverter.SingleToInt32Bits(value));
    }

    public static void EncodeIntCoord(List<byte> result, IntCoord value)
    {
        EncodeInt(result, value.x);
        EncodeInt(result, value.y);
        EncodeInt(result, value.z);
    }

    public static void EncodeVector2(List<byte> result, Vector2 value)
    {
        EncodeFloat(result, value.x);
        EncodeFloat(result, value.y);
    }

    /// <summary>
    /// Each coordinate rounded to a 16-bit integer.
    /// </summary>
    public static void EncodeVector2ByInt16(List<byte> result, Vector2 value)
    {
        EncodeInt16(result, (short)Mathf.RoundToInt(value.x));
        EncodeInt16(result, (short)Mathf.RoundToInt(value.y));
    }

    public static void EncodeVector3(List<byte> result, Vector3 value)
    {
        EncodeFloat(result, value.x);
        EncodeFloat(result, value.y);
        EncodeFloat(result, value.z);
    }

    public static bool DecodeBool(byte[] bytes, ref int idx)
    {
        return bytes[idx++] != 0;
    }

    public static int DecodeInt(byte[] bytes, ref int idx)
    {
        int value = bytes[idx] | (bytes[idx + 1] << 8) | (bytes[idx + 2] << 16) | (bytes[idx + 3] << 24);
        idx += 4;
        return value;
    }

    public static float DecodeFloat(byte[] bytes, ref int idx)
    {
        return BitConverter.Int32BitsToSingle(DecodeInt(bytes, ref idx));
    }

    public static IntCoord DecodeIntCoord(byte[] bytes, ref int idx)
    {
        int x = DecodeInt(bytes, ref idx);
        int y = DecodeInt(bytes, ref idx);
        int z = DecodeInt(bytes, ref idx);
        return new IntCoord(x, y, z);
    }

    public static Vector2 DecodeVector2(byte[] bytes, ref int idx)
    {
        float x = DecodeFloat(bytes, ref idx);
        float y = DecodeFloat(bytes, ref idx);
        return new Vector2(x, y);
    }

    public static Vector2 DecodeVector2ByInt16(byte[] bytes, ref int idx)
    {
        float x = DecodeInt16(bytes, ref idx);
        float y = DecodeInt16(bytes, ref idx);
        return new Vector2(x, y);
    }

    public static Vector3 DecodeVector3(byte[] bytes, ref int idx)
    {
        float x = DecodeFloat(bytes, ref idx);
        float y = DecodeFloat(bytes, ref idx);
        float z = DecodeFloat(bytes, ref idx);
        return new Vector3(x, y, z);
    }

    static void EncodeInt16(List<byte> result, short value)
    {
        result.Add((byte)value);
        result.Add((byte)(value >> 8));
    }

    static short DecodeInt16(byte[] bytes, ref int idx)
    {
        short value = (short)(bytes[idx] | (bytes[idx + 1] << 8));
        idx += 2;
        return value;
    }
}
