/*
 * Owns a native handle and treats zero as invalid; on release it frees what NativeApi.Unlock
 * returns.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class SafeNativeHandle2 : SafeHandle
{
    private SafeNativeHandle2() : base(IntPtr.Zero, true)
    {
    }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        NativeApi.Free(NativeApi.Unlock(handle));
        handle = IntPtr.Zero;
        return true;
    }
}
