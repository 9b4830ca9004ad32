/*
 * Native handle info. Its bool field marshals as a 4-byte Win32 BOOL by default, and field order
 * sets the layout.
 */
using System;

internal struct NativeHandleInfo2
{
    public int Width;
    public IntPtr Handle;
    public bool IsVisible;
    public IntPtr Context;
    public int X;
    public int Y;
}
