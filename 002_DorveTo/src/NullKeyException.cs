using System;

/// <summary>
/// Thrown when an operation needs a binding (the current native context) and none is given or
/// current.
/// </summary>
internal sealed class NullKeyException : Exception
{
    public NullKeyException() : base("No binding is current.")
    {
    }
}
