/*
 * Value type holding handles, a bold flag, and integer font size, weight and dimensions.
 */
using System;

internal struct NativeFontInfo
{
    public NativeEventType Bounds;
    public IntPtr Handle;
    public bool IsBold;
    public IntPtr Parent;
    public IntPtr Owner;
    public int Weight;
    public int Size;
    public int Height;
    public int Width;
    public int Flags;
}
