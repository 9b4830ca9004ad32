/*
 * Session info with an active flag, a left and top position, and handle and context pointers. The
 * bool field marshals as a 4-byte BOOL by default.
 */
using System;

internal struct NativeSessionInfo
{
    public bool IsActive;
    public int Left;
    public int Top;
    public IntPtr Handle;
    public IntPtr Context;
}
