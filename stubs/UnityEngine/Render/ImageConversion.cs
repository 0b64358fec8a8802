// Stand-in for the Unity engine (UnityEngine.ImageConversion): encodes a Texture2D's pixels as a PNG file.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>
        /// An 8-bit RGBA PNG of the texture: signature, IHDR, one zlib IDAT of unfiltered rows (top row first),
        /// IEND.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            // Unity rejects a texture that is not readable, while this stub reads pixels_ with no
            // such check, and it always writes 8-bit RGBA whatever the texture's format.
            int width = tex.width, height = tex.height;
            var raw = new byte[height * (1 + width * 4)];
            var offset = 0;
            for (var y = height - 1; y >= 0; --y)
            {
                // Filter type 0 (none) starts each row.
                raw[offset++] = 0;
                for (var x = 0; x < width; ++x)
                {
                    var c = tex.pixels_[y * width + x];
                    raw[offset++] = ToByte(c.r);
                    raw[offset++] = ToByte(c.g);
                    raw[offset++] = ToByte(c.b);
                    raw[offset++] = ToByte(c.a);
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

            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static byte ToByte(float value)
        {
            return (byte)Mathf.RoundToInt(Mathf.Clamp01(value) * 255.0f);
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            stream.Write(length, 0, 4);
            var typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            var crc = UpdateCrc(UpdateCrc(0xFFFFFFFFu, typeBytes), data) ^ 0xFFFFFFFFu;
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc);
            stream.Write(crcBytes, 0, 4);
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint[] crcTable_;

        static uint UpdateCrc(uint crc, byte[] data)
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
}
