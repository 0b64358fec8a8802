namespace Unity.IO.Compression
{
	/// <summary>
	/// An enumeration that hold values denoting compression modes to use with GZipStream, DeflateStream and CompressionLevel
	/// </summary>
	public enum CompressionMode
	{
		/// <summary>
		/// Specifies the stream will be decompressed
		/// </summary>
		Decompress = 0,

		/// <summary>
		/// Specifies the stream will be compressed
		/// </summary>
		Compress = 1,
	}
}
