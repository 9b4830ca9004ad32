using System;

/// <summary>
/// Raised when input geometry cannot make a valid mesh.
/// </summary>
internal sealed class MeshException : Exception
{
    public MeshException(string message) : base(message)
    {
    }
}
