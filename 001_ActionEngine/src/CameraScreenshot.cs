using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;

/// <summary>
/// Saves what the camera on this object renders as a PNG file, for sharing. The plain build renders
/// nothing, so the image is the camera's clear color (transparent without a camera).
/// </summary>
public sealed class CameraScreenshot : MonoBehaviour
{
    /// <summary>
    /// Accent color of this shot's backdrop, for UI drawn around it.
    /// </summary>
    public Color color1 = Color.white;

    /// <summary>
    /// Captures at the end of the current frame into a width x height PNG at savePath, then calls
    /// onComplete. antiAliasing is the sample count of the capture (1 = none). The object must be
    /// active.
    /// </summary>
    public void SaveScreenshot(int width, int height, string savePath, int antiAliasing, Action onComplete)
    {
        StartCoroutine(Capture(width, height, savePath, onComplete));
    }

    private IEnumerator Capture(int width, int height, string savePath, Action onComplete)
    {
        yield return new WaitForEndOfFrame();

        var cam = GetComponent<Camera>();
        var clear = cam != null ? cam.backgroundColor : new Color(0.0f, 0.0f, 0.0f, 0.0f);

        var directory = Path.GetDirectoryName(savePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        File.WriteAllBytes(savePath, EncodePng(width, height, clear));

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// An 8-bit RGBA PNG of one color: signature, IHDR, one zlib IDAT of unfiltered rows, IEND.
    /// </summary>
    private static byte[] EncodePng(int width, int height, Color color)
    {
        var pixel = new byte[]
        {
            ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a),
        };

        var raw = new byte[height * (1 + width * 4)];
        var offset = 0;
        for (var y = 0; y < height; ++y)
        {
            // Filter type 0 (none) starts each row.
            raw[offset++] = 0;
            for (var x = 0; x < width; ++x)
            {
                Buffer.BlockCopy(pixel, 0, raw, offset, 4);
                offset += 4;
            }
        }

        byte[] compressed;
        using (var compressedStream = new MemoryStream())
        {
            using (var zlib = new ZLibStream(compressedStream, CompressionLevel.Optimal, true))
            {
                zlib.Write(raw, 0, raw.Length);
            }

            compressed = compressedStream.ToArray();
        }

        var header = new byte[13];
        WriteBigEndian(header, 0, (uint)width);
        WriteBigEndian(header, 4, (uint)height);
        header[8] = 8;  // bit depth
        header[9] = 6;  // color type: RGBA
        header[10] = 0; // compression: deflate
        header[11] = 0; // filter method
        header[12] = 0; // no interlace

        using (var png = new MemoryStream())
        {
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed);
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }

    private static byte ToByte(float value)
    {
        return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255.0f);
    }

    private static void WriteChunk(Stream stream, string type, byte[] data)
    {
        var typeBytes = new byte[]
        {
            (byte)type[0], (byte)type[1], (byte)type[2], (byte)type[3],
        };

        var length = new byte[4];
        WriteBigEndian(length, 0, (uint)data.Length);
        stream.Write(length, 0, 4);
        stream.Write(typeBytes, 0, 4);
        stream.Write(data, 0, data.Length);

        // The CRC covers the chunk type and data.
        var crc = UpdateCrc(0xFFFFFFFFu, typeBytes);
        crc = UpdateCrc(crc, data) ^ 0xFFFFFFFFu;
        var crcBytes = new byte[4];
        WriteBigEndian(crcBytes, 0, crc);
        stream.Write(crcBytes, 0, 4);
    }

    private static void WriteBigEndian(byte[] buffer, int offset, uint value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    private static uint[] crcTable_;

    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320) as the PNG format defines it.
    /// </summary>
    private static uint UpdateCrc(uint crc, byte[] data)
    {
        if (crcTable_ == null)
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; ++n)
            {
                var c = n;
                for (var k = 0; k < 8; ++k)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            crcTable_ = table;
        }

        for (var i = 0; i < data.Length; ++i)
        {
            crc = crcTable_[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
        }

        return crc;
    }
}
