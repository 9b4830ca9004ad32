/*
 * Value type holding frame handles, a style pointer, and visible and topmost flags.
 */
using System;

internal struct NativeFrameInfo
{
    public NativeEventType Bounds;
    public IntPtr Handle;
    public bool IsVisible;
    public IntPtr Parent;
    public IntPtr Owner;
    public IntPtr Style;
    public bool IsTopmost;
}
