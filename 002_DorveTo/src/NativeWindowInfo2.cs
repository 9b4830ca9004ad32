/*
 * Window record: an event type, window handle, handled flag and four IntPtr edges.
 */
using System;

internal struct NativeWindowInfo2
{
    public NativeEventType Handle;
    public IntPtr WindowHandle;
    public bool Handled;
    public IntPtr Left;
    public IntPtr Top;
    public IntPtr Right;
    public IntPtr Bottom;
}
