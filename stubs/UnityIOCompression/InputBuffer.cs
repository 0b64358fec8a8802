// Stand-in for the Unity.IO.Compression Deflate port (Unity.IO.Compression.InputBuffer): the input that IFileFormatReader reads headers from; the project only names it.
namespace Unity.IO.Compression
{
    /// <summary>
    /// The project names this type in IFileFormatReader but has no reader, stream or inflater
    /// that creates or reads one, so it holds nothing. Working inflate and gzip, where needed,
    /// come from System.IO.Compression.
    /// </summary>
    internal sealed class InputBuffer
    {
    }
}
