using System;
using System.Runtime.InteropServices;

/// <summary>
/// Asks the WGL driver for its extension list through the entry point that takes the device
/// context (the one WglInterop.SupportsExtension checks for first).
/// </summary>
internal static class DeviceExtensionQuery
{
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    private delegate IntPtr ExtensionsForDevice(IntPtr deviceContext);

    /// <summary>
    /// The space-separated extension names, or an empty string when the entry point is missing or
    /// answers nothing.
    /// </summary>
    internal static string GetExtensions(IntPtr deviceContext)
    {
        IntPtr address = WglInterop.GetProcAddress(StringResolver.ResolveString(-1973085100));
        if (address == IntPtr.Zero)
        {
            return string.Empty;
        }
        var query = (ExtensionsForDevice)Marshal.GetDelegateForFunctionPointer(address, typeof(ExtensionsForDevice));
        return Marshal.PtrToStringAnsi(query(deviceContext)) ?? string.Empty;
    }
}
