using System;
using System.Runtime.InteropServices;

/// <summary>
/// A Windows window handed to the Windows backend: the window handle, and the window's device
/// context, taken on first request and released on Dispose.
/// </summary>
internal sealed class NativeHandleHolder : INativeHandleHolder
{
    private readonly IntPtr handle;
    private readonly NativeHandleHolder parent;
    private IntPtr deviceContext;

    public NativeHandleHolder(IntPtr handle, NativeHandleHolder parent)
    {
        this.handle = handle;
        this.parent = parent;
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    public IntPtr GetDisplayHandle()
    {
        if (deviceContext == IntPtr.Zero)
        {
            deviceContext = GetDC(handle);
        }
        return deviceContext;
    }

    public void Dispose()
    {
        if (deviceContext != IntPtr.Zero)
        {
            ReleaseDC(handle, deviceContext);
            deviceContext = IntPtr.Zero;
        }
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr window);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr window, IntPtr deviceContext);
}
