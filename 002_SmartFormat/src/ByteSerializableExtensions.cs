using System.IO;

/// <summary>
/// Reads an IByteSerializable from the whole of a byte array, such as a TextAsset's bytes.
/// </summary>
public static class ByteSerializableExtensions
{
	public static void Deserialize(this IByteSerializable target, byte[] bytes)
	{
		using (var reader = new BinaryReader(new MemoryStream(bytes)))
		{
			target.Deserialize(reader);
		}
	}
}
