/*
 * Binds dlopen and dlsym from the macOS System framework and reads a pointer-sized value stored at
 * a named symbol.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeLibraryLoader
{
    [DllImport("/System/Library/Frameworks/System.framework/System", EntryPoint = "dlopen", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr dlopen(string path, int mode);

    [DllImport("/System/Library/Frameworks/System.framework/System", EntryPoint = "dlsym", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr dlsym(IntPtr handle, string symbol);

    public static IntPtr ResolveNativeSymbol(IntPtr handle, string symbol)
    {
        // dlsym yields the symbol's address, and PtrToStructure reads the IntPtr stored at that
        // address, not the address itself.
        return Marshal.PtrToStructure<IntPtr>(dlsym(handle, symbol));
    }
}
