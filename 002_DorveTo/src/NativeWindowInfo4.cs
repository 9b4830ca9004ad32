using System;

[CLSCompliant(false)]
internal struct NativeWindowInfo4
{
    internal IntPtr handle;

    internal Handle flags;

    internal IntPtr data;

    internal IntPtr ownerHandle;

    internal uint sequence;

    internal NativeHeader bounds;

    /// <summary>
    /// handle, data and ownerHandle go through ToInt32, which throws on a 64-bit process once a
    /// pointer value exceeds the Int32 range.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973085430),
            (int)flags, flags.ToString(), handle.ToInt32(), data.ToInt32(), ownerHandle.ToInt32(), bounds);
    }
}
