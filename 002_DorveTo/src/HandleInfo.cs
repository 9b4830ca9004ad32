/*
 * Pairs a native handle with its NativeBlock; ToString renders both through a resolved template.
 */
using System;

internal struct HandleInfo
{
    internal IntPtr Handle;
    internal NativeBlock Block;


    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973085028), Block, Handle);
    }
}
