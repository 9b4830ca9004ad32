using System;

/// <summary>
/// A locked block of memory, reachable through its handle until disposed.
/// </summary>
internal interface IHandleProvider : IDisposable
{
    IntPtr GetHandle();
}
