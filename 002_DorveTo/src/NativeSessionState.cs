/*
 * Value type that groups a native context, handles, drawing objects such as brush, pen, font and
 * palette, position, size, region and state flags.
 */
using System;

internal struct NativeSessionState
{
    public NativeContext Context;
    public IntPtr Handle;
    public IntPtr Parent;
    public IntPtr Child;
    public int Index;
    public NativeSource Source;
    public NativeTarget Target;
    public NativeBrush Brush;
    public NativePen Pen;
    public NativeFont Font;
    public NativePalette Palette;
    /// <summary>
    /// Left and Top are IntPtr-sized, while Width and Height are plain ints.
    /// </summary>
    public IntPtr Left;
    public IntPtr Top;
    public int Width;
    public int Height;
    public IntPtr Region;
    public NativeBounds Bounds;
    public bool IsVisible;
    public int Flags;
    public int Mode;
    public IntPtr Cookie;
    public int State;
    public byte Version;
}
