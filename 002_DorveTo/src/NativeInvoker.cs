using System;
using System.Runtime.InteropServices;

/// <summary>
/// Sends Objective-C messages (objc_msgSend) in the argument forms the Cocoa GL context uses.
/// </summary>
internal static class NativeInvoker
{
    private const string Library = "/usr/lib/libobjc.dylib";

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern IntPtr SendIntPtr(IntPtr receiver, IntPtr selector);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern IntPtr SendIntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern IntPtr SendIntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern void Send(IntPtr receiver, IntPtr selector);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern void Send(IntPtr receiver, IntPtr selector, IntPtr arg1);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern void Send(IntPtr receiver, IntPtr selector, [MarshalAs(UnmanagedType.U1)] bool arg1);

    [DllImport(Library, EntryPoint = "objc_msgSend")]
    public static extern void Send(IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);

    /// <summary>
    /// The autorelease pool's names for the two-argument sends above.
    /// </summary>
    public static IntPtr SendMessage(IntPtr receiver, IntPtr selector) => SendIntPtr(receiver, selector);

    public static void SendVoidMessage(IntPtr receiver, IntPtr selector) => Send(receiver, selector);

    /// <summary>
    /// Nothing to prepare: the runtime is loaded with the first message sent.
    /// </summary>
    public static void Initialize()
    {
    }
}
