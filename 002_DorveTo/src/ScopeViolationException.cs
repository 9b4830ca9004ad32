using System;

/// <summary>
/// Thrown when the graphics calls of a traced scope left errors behind; the message lists them.
/// </summary>
internal sealed class ScopeViolationException : Exception
{
    public ScopeViolationException(string message) : base(message)
    {
    }
}
