/*
 * Supplies header and footer bytes and receives written data through UpdateWithBytesRead.
 */
namespace Unity.IO.Compression
{
  internal interface IFileFormatWriter
  {
    byte[] GetHeader();
    void UpdateWithBytesRead(byte[] buffer, int offset, int bytesToCopy);
    byte[] GetFooter();
  }
}
