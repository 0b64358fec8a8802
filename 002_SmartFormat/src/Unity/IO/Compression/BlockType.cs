namespace Unity.IO.Compression
{
	// static huffman Block type
	internal enum BlockType
	{
		/// <summary>
		/// Values are deflate's two-bit block type. The remaining value 3 is invalid in that
		/// format.
		/// </summary>
		Uncompressed = 0,
		Static = 1,  // Static Huffman block
		Dynamic = 2, // Dynamic Huffman block
	}
}
