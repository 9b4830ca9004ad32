/*
 * P/Invoke bindings into the native libudev library for udev_new and udev_destroy. The context
 * travels between them as an IntPtr.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class UdevNativeMethods
{
    /// <summary>
    /// Cdecl matches the C calling convention of the exported libudev functions.
    /// </summary>
    [DllImport( "libudev", EntryPoint = "udev_new", CallingConvention = CallingConvention.Cdecl )]
    public static extern IntPtr udev_new();

    /// <summary>
    /// Takes a context pointer of the kind udev_new returns.
    /// </summary>
    [DllImport( "libudev", EntryPoint = "udev_destroy", CallingConvention = CallingConvention.Cdecl )]
    public static extern void udev_destroy(IntPtr udev);
}
