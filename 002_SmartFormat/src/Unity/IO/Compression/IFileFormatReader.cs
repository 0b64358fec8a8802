/*
 * Declares header and footer parsing over an InputBuffer, byte tracking through
 * UpdateWithBytesRead, and a final Validate check.
 */
namespace Unity.IO.Compression
{
  internal interface IFileFormatReader
  {
    bool ReadHeader(InputBuffer input);
    bool ReadFooter(InputBuffer input);
    void UpdateWithBytesRead(byte[] buffer, int offset, int bytesToCopy);
    void Validate(); // Throws exception if invalid file
  }
}
