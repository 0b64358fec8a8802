using System;

/// <summary>
/// A request that got no usable answer: no connection, a timeout or a reply that isn't readable.
/// </summary>
public sealed class WWWClientError : Exception
{
    public WWWClientError(string message)
        : base(message)
    {
    }
}
