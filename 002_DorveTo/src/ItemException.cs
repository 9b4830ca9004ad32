using System;

/// <summary>
/// Raised when a screen mode or a drawing surface configuration cannot be set or found; the message
/// says which.
/// </summary>
internal class ItemException : Exception
{
    public ItemException(string message) : base(message)
    {
    }
}
