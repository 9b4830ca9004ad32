using System;

/// <summary>
/// Raised when an EGL call fails; the message carries the EGL error.
/// </summary>
internal class EglException : Exception
{
    public EglException()
    {
    }

    public EglException(string message) : base(message)
    {
    }
}
