// Stand-in for the Unity.IO.Compression Deflate port (Unity.IO.Compression.InvalidDataException): thrown for data in a wrong format.
using System;

namespace Unity.IO.Compression
{
    public sealed class InvalidDataException : SystemException
    {
        public InvalidDataException(string message)
            : base(message)
        {
        }
    }
}
