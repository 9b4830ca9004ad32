/*
 * Value type with window handles, an enabled flag, integer flags and icon info.
 */
using System;

internal struct NativeWindowInfo3
{
    public NativeEventType Kind;
    public IntPtr Handle;
    public bool IsEnabled;
    public IntPtr Parent;
    public IntPtr Owner;
    public int Flags;
    public NativeIconInfo Icon;
}
