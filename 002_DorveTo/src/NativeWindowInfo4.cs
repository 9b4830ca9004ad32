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
    /// handle, data and ownerHandle go through ToInt64, so pointer values of any width are formatted.
    /// </summary>
    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973085430),
            (int)flags, flags.ToString(), handle.ToInt64(), data.ToInt64(), ownerHandle.ToInt64(), bounds);
    }
}
