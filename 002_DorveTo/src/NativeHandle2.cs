/*
 * Wraps a native handle as a SafeHandle that counts as invalid when zero. Releasing first runs
 * Unlock, which calls NativeApi.rlu only while the _isReleased flag is set and then clears it.
 * After that it calls NativeApi.rls. A failure in either native call becomes a Win32Exception
 * carrying the last Win32 error.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

internal sealed class NativeHandle2 : SafeHandle
{
    private bool _isReleased;

    public bool IsReleased()
    {
        return _isReleased;
    }

    private void SetReleased(bool value)
    {
        _isReleased = value;
    }

    public override bool IsInvalid
    {
        get { return handle == IntPtr.Zero; }
    }

    protected override bool ReleaseHandle()
    {
        Unlock();
        if (!NativeApi.rls(handle))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
        return true;
    }

    private void Unlock()
    {
        if (!IsReleased())
        {
            return;
        }
        if (!NativeApi.rlu())
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }
        SetReleased(false);
    }
}
