// Stand-in for the TinyJSON library (TinyJSON.DecodeException): thrown when JSON text or a value can't be decoded.
using System;

namespace TinyJSON
{
    public sealed class DecodeException : Exception
    {
        public DecodeException(string message)
            : base(message)
        {
        }

        public DecodeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
