using System;

/// <summary>
/// A native rendering context bound to a window handle.
/// </summary>
internal interface IBinding : IDisposable
{
    void Refresh();

    void Activate(INativeHandleHolder holder);

    bool GetInnerReady();

    bool IsDisposed();

    int GetInnerCount();

    void SetInnerCount(int value);

    void ForwardUpdate(INativeHandleHolder holder);

    void Reset();

    AssemblyInfo GetInfo();
}
