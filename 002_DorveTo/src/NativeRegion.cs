/*
 * Value type whose four edges are IntPtr-sized, so their width follows the bitness of the process.
 */
using System;

internal struct NativeRegion
{
    public NativeEventType Bounds;
    public IntPtr Handle;
    public bool IsEnabled;
    public IntPtr Left;
    public IntPtr Top;
    public IntPtr Right;
    public IntPtr Bottom;
    public int Flags;
}
