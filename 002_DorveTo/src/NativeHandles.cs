/*
 * Holds two fixed IntPtr values, built from negative integers and shared read-only.
 */
using System;

internal static class NativeHandles
{
    internal readonly static IntPtr PrimaryHandle = new IntPtr(-3);
    internal readonly static IntPtr SecondaryHandle = new IntPtr(-2147483646);
}
