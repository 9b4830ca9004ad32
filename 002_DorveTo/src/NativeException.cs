using System;

/// <summary>
/// Thrown when the native windowing or GL layer can't give what was asked for (no pixel format, no
/// context).
/// </summary>
internal sealed class NativeException : Exception
{
    public NativeException(string message) : base(message)
    {
    }
}
