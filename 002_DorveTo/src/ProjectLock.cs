using System;

/// <summary>
/// A timed scope: disposing it ends the timing, and a tag can be given to it before then.
/// </summary>
internal interface ProjectLock : IDisposable
{
    IDisposable WithTag(string tag);
}
