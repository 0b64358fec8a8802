namespace Unity.IO.Compression
{
  internal static class GZipConstants
  {
    internal const int CompressionLevel_3 = 3;
    internal const int CompressionLevel_10 = 10;

    /// <summary>
    /// 2^32. The gzip footer stores input length modulo this, so a 5 GiB input records 1 GiB.
    /// </summary>
    internal const long FileLengthModulo = 1L << 32;

    /*  gzip file header layout:
     *    |----|----|-MTIME-----------|----|--OS--|
     * ID1 ID2 CM FLG XFL
     * 
     * Magic number: ID1 ID2, unchangeable.
     * Compression method: CM
     * Flag: FLG
     * Extra Flag: XFL
     * Operating system: OS
     * */

    internal const byte ID1 = 0x1F;
    internal const byte ID2 = 0x8B;
    internal const byte Deflate = 8;
    /// <summary>
    /// XFL sits at offset 8 because ID1, ID2, CM, FLG and four MTIME bytes precede it: 2 + 1 + 1 +
    /// 4 = 8.
    /// </summary>
    internal const int Xfl_HeaderPos = 8;
    internal const byte Xfl_FastestAlgorithm = 4;
    internal const byte Xfl_MaxCompressionSlowestAlgorithm = 2;
  }
}
