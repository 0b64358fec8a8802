using System.IO;

/// <summary>
/// Ints in as few bytes as their size needs (7 bits a byte, .NET's 7-bit encoding): 0 to 127 take
/// one byte, a negative int takes five.
/// </summary>
public static class BinaryExtensions
{
    public static void WriteVariableInt(this BinaryWriter writer, int value)
    {
        writer.Write7BitEncodedInt(value);
    }

    public static int ReadVariableInt(this BinaryReader reader)
    {
        return reader.Read7BitEncodedInt();
    }
}
