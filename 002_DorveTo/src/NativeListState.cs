/*
 * Value type with a list count, capacity, version, validity flag, handles and an entry.
 */
using System;

internal struct NativeListState
{
    public int Count;
    public IntPtr Handle;
    public NativeListEntry Entry;
    public int Capacity;
    public bool IsValid;
    public int Version;
    public IntPtr Cookie;
}
