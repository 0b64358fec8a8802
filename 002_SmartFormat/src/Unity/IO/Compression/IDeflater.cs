using System;

namespace Unity.IO.Compression
{
  /// <summary>
  /// Being IDisposable, an implementer should be disposed when compression ends, for example with a
  /// using block.
  /// </summary>
  internal interface IDeflater : IDisposable
  {
    bool NeedsInput();

    void SetInput(byte[] inputBuffer, int startIndex, int count);

    /// <summary>
    /// That (besides of setting an input) does the whole work and
    /// returns the outputBuffer back if there is still space left
    /// </summary>
    int GetDeflateOutput(byte[] outputBuffer);

    /// <summary>
    /// Read as many bytes as possible from the deflate stream. Calls fill if needed
    /// True if the end of the deflate data stream is reached.
    /// </summary>
    bool Finish(byte[] outputBuffer, out int bytesRead);
  }
}
