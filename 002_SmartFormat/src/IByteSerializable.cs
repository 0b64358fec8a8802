/*
 * Writes an object's state to a BinaryWriter and reads it from a BinaryReader.
 */
using System.IO;

public interface IByteSerializable {
	void Serialize(BinaryWriter w);
	void Deserialize(BinaryReader r);
}
