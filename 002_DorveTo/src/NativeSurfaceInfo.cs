/*
 * Value type for a surface: handles, IntPtr edges, integer size, style and width limits, and
 * enabled and maximized flags.
 */
using System;

internal struct NativeSurfaceInfo
{
    public NativeEventType Bounds;
    public IntPtr Handle;
    public bool IsEnabled;
    public IntPtr Left;
    public IntPtr Top;
    public IntPtr Right;
    public IntPtr Bottom;
    public IntPtr Parent;
    public int Width;
    public int Height;
    public int Style;
    public int ExStyle;
    public int MinWidth;
    public int MaxWidth;
    public bool IsMaximized;
}
