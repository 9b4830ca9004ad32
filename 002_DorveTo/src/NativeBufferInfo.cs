/*
 * A buffer descriptor for interop: a uint of flags plus pointer-sized size and data fields.
 */
using System;

internal struct NativeBufferInfo
{
    public uint Flags;
    public IntPtr Size;
    public IntPtr Data;
}
