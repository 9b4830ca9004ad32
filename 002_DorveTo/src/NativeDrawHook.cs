using System;

/// <summary>
/// The drawing hook as native code passes it to a callback: one pointer-sized handle, so the
/// callback's arguments keep their native layout.
/// </summary>
internal struct NativeDrawHook
{
    public IntPtr Handle;
}
