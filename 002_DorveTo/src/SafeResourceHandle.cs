/*
 * A SafeHandle that treats a zero pointer as invalid and releases a valid one through
 * NativeApi.Free.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class SafeResourceHandle : SafeHandle
{
    /// <summary>
    /// Starts with a zero handle, and ownsHandle set to true lets the runtime call ReleaseHandle.
    /// </summary>
    public SafeResourceHandle()
        : base(IntPtr.Zero, true)
    {
    }

    public override bool IsInvalid
    {
        get { return handle == IntPtr.Zero; }
    }

    protected override bool ReleaseHandle()
    {
        NativeApi.Free(NativeApi.FromHandle(handle));
        handle = IntPtr.Zero;
        return true;
    }
}
