/*
 * Plain value type pairing an int index with a native pointer and an IntPtr length.
 */
using System;

internal struct MemoryBlock
{
    public int index;
    public IntPtr pointer;
    public IntPtr length;
    public static readonly int formatVersion = 2;
}
