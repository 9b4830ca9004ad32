/*
 * Compares IntPtr values with == and hashes them with IntPtr's own GetHashCode.
 */
using System;
using System.Collections.Generic;

internal sealed class IntPtrEqualityComparer : IEqualityComparer<IntPtr>
{
    public bool Equals(IntPtr x, IntPtr y)
    {
        return x == y;
    }

    public int GetHashCode(IntPtr obj)
    {
        return obj.GetHashCode();
    }
}
