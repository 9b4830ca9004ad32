using System;

/// <summary>
/// Suspends loading while a project is read; loading resumes when the last suspension is disposed.
/// </summary>
internal interface ILoadSuspender
{
    IDisposable Suspend();

    bool IsSuspended();
}
