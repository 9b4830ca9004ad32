/*
 * A name-value pair whose strings marshal as null-terminated ANSI character pointers.
 */
using System.Runtime.InteropServices;

internal struct NativeStringPair
{
    [MarshalAs( UnmanagedType.LPStr )]
    public string Name;

    [MarshalAs( UnmanagedType.LPStr )]
    public string Value;
}
