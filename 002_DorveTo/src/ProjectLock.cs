using System;

/// <summary>
/// A timed scope: tagged while open, ended on Dispose.
/// </summary>
internal interface ProjectLock : IDisposable
{
    IDisposable WithTag(string tag);
}
