/*
 * Device state laid out for native interop. It holds a handle, flags, seven reserved ints, kind,
 * index and count, and then six extra ints. The field order and count make up the native layout,
 * so reordering or removing any field changes the layout.
 */
using System;

internal struct NativeDeviceState
{
    public IntPtr Handle;
    public int Flags;
    public int Reserved0;
    public int Reserved1;
    public int Reserved2;
    public int Reserved3;
    public int Reserved4;
    public int Reserved5;
    public int Reserved6;
    public int Kind;
    public int Index;
    public int Count;
    public int Extra0;
    public int Extra1;
    public int Extra2;
    public int Extra3;
    public int Extra4;
    public int Extra5;
}
