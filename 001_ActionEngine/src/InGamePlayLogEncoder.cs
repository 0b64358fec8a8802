/*
 * Serializes an InGamePlayLogExportData into one string and reads it back. Encoding appends a
 * header and each entry's own Encode bytes to a list, using InGamePlayLog's int, vector and
 * coordinate writers. It then deflates the result and base64-encodes it. Decoding reverses those
 * steps in the same field order and rebuilds entries through a table of decoders keyed by type
 * hash, chosen for the stored version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// Turns exported play logs into a short text for analytics: the bytes (version, start view, angle
/// and position, entry count, the entries) deflated and base64-encoded; and back.
/// </summary>
public static class InGamePlayLogEncoder
{
    public static string EncodeCompressedBase64String(InGamePlayLogExportData data)
    {
        var bytes = new List<byte>();
        // A null version is written as VERSION_OLD, so the reader picks the old rotation decoders;
        // it is stored as a length-prefixed UTF-8 string.
        byte[] version = Encoding.UTF8.GetBytes(data.version ?? InGamePlayLogger.VERSION_OLD);
        InGamePlayLog.EncodeInt(bytes, version.Length);
        bytes.AddRange(version);
        InGamePlayLog.EncodeInt(bytes, (int)data.startViewType);
        InGamePlayLog.EncodeVector3(bytes, data.startAngle);
        InGamePlayLog.EncodeIntCoord(bytes, data.startPos);

        // Null logs encode as a count of zero.
        var logs = data.logs ?? new List<InGamePlayLog>();
        InGamePlayLog.EncodeInt(bytes, logs.Count);
        foreach (var log in logs) {
            log.Encode(bytes);
        }

        using (var output = new MemoryStream()) {
            // The inner using disposes the deflate stream first, flushing its last block;
            // MemoryStream.ToArray still works after the stream is closed.
            using (var deflate = new DeflateStream(output, CompressionLevel.Optimal)) {
                byte[] raw = bytes.ToArray();
                deflate.Write(raw, 0, raw.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }
    }

    /// <summary>
    /// Reads a text made by EncodeCompressedBase64String with the decoders of its version; entries
    /// of unknown types are skipped. Type hashes are string hashes of the running process.
    /// </summary>
    public static InGamePlayLogExportData DecodeCompressedBase64String(string text)
    {
        byte[] bytes;
        using (var input = new MemoryStream(Convert.FromBase64String(text)))
        using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
        using (var output = new MemoryStream()) {
            deflate.CopyTo(output);
            bytes = output.ToArray();
        }

        int idx = 0;
        var data = new InGamePlayLogExportData();
        int versionLength = InGamePlayLog.DecodeInt(bytes, ref idx);
        data.version = Encoding.UTF8.GetString(bytes, idx, versionLength);
        idx += versionLength;
        data.startViewType = (ViewType)InGamePlayLog.DecodeInt(bytes, ref idx);
        data.startAngle = InGamePlayLog.DecodeVector3(bytes, ref idx);
        data.startPos = InGamePlayLog.DecodeIntCoord(bytes, ref idx);

        var decoders = CreateDecoders(data.version);
        int count = InGamePlayLog.DecodeInt(bytes, ref idx);
        data.logs = new List<InGamePlayLog>(count);
        for (int i = 0; i < count; ++i) {
            // Each entry is framed as type hash, byte length, then body; idx moves on by length
            // whatever the decoder read, keeping the next entry aligned.
            int typeHash = InGamePlayLog.DecodeInt(bytes, ref idx);
            int length = InGamePlayLog.DecodeInt(bytes, ref idx);
            Func<byte[], int, InGamePlayLog> decode;
            if (decoders.TryGetValue(typeHash, out decode)) {
                var log = decode(bytes, idx);
                // Each decoded entry gets the file's version string.
                log.version = data.version;
                data.logs.Add(log);
            }
            idx += length;
        }
        return data;
    }

    static Dictionary<int, Func<byte[], int, InGamePlayLog>> CreateDecoders(string version)
    {
        var decoders = new Dictionary<int, Func<byte[], int, InGamePlayLog>>();
        // Every version starts from the same base decoders; the branch below then runs its
        // version's rotation setup, and a version matching no branch gets only the base set.
        InGamePlayLog_Rotate_Init.Init(decoders);
        InGamePlayLog_Move_Init.Init(decoders);
        InGamePlayLog_Jump_Init.Init(decoders);
        InGamePlayLog_VJump_Init.Init(decoders);
        InGamePlayLog_Teleport_Init.Init(decoders);
        InGamePlayLog_LetterBox_Init.Init(decoders);

        // Older formats differ only in the rotation entries.
        if (version == InGamePlayLogger.VERSION_OLD) {
            InGamePlayLog_Rotate_Init.Init_old(decoders);
        }
        else if (version == "001") {
            InGamePlayLog_Rotate_Init.Init_001(decoders);
        }
        else if (version == "002") {
            InGamePlayLog_Rotate_Init.Init_002(decoders);
        }
        return decoders;
    }
}
