/*
 * Value type holding handles, flags and a column and row position.
 */
using System;

internal struct NativeCellInfo
{
    public NativeEventType Kind;
    public IntPtr Handle;
    public bool IsEnabled;
    public IntPtr Parent;
    public IntPtr Owner;
    public int Column;
    public int Row;
    public int Flags;
}
