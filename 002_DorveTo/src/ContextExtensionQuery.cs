using System;
using System.Runtime.InteropServices;

/// <summary>
/// Asks the WGL driver for its extension list through the entry point that reads the current
/// context (WglInterop.SupportsExtension's fallback when the device-context one is missing).
/// </summary>
internal static class ContextExtensionQuery
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    private delegate IntPtr ExtensionsForContext();

    /// <summary>
    /// The space-separated extension names, or an empty string when the entry point is missing or
    /// answers nothing.
    /// </summary>
    internal static string GetExtensions()
    {
        IntPtr address = WglInterop.GetProcAddress(StringResolver.ResolveString(-1973084434));
        if (address == IntPtr.Zero)
        {
            return string.Empty;
        }
        var query = (ExtensionsForContext)Marshal.GetDelegateForFunctionPointer(address, typeof(ExtensionsForContext));
        return Marshal.PtrToStringAnsi(query()) ?? string.Empty;
    }
}
