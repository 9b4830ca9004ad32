using System;

/// <summary>
/// The dispatching hook as native code passes it to a callback: one pointer-sized handle, so the
/// callback's arguments keep their native layout.
/// </summary>
internal struct NativeDispatchHandle
{
    public IntPtr Handle;
}
