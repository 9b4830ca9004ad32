using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Win32 functions that the Windows backend calls: loading native libraries and their entry
/// points, making the process DPI aware, and reading and changing display modes.
/// </summary>
internal static class NativeDisplay
{
    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern IntPtr LoadLibrary(string fileName);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool FreeLibrary(IntPtr module);

    [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
    internal static extern IntPtr GetProcAddress(IntPtr module, string procName);

    /// <summary>
    /// The name is an ANSI string already in native memory, or an ordinal in the low word.
    /// </summary>
    [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern IntPtr GetProcAddress(IntPtr module, IntPtr procName);

    /// <summary>
    /// Lets the process draw at the display's own resolution instead of being scaled by Windows.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SetProcessDPIAware")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool Initialize();

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    internal static extern int ChangeDisplaySettingsEx(string deviceName, NativeHeaderInfo mode, IntPtr window, DisplayChangeFlags flags, IntPtr parameter);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool EnumDisplayDevices(string device, int index, [In, Out] NativeRecord displayDevice, int flags);

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "EnumDisplaySettingsEx")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool EnumDisplaySettings(string deviceName, DisplaySettingsMode mode, [In, Out] NativeHeaderInfo settings, int flags);

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "EnumDisplaySettingsEx")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool EnumDisplaySettings(string deviceName, int modeIndex, [In, Out] NativeHeaderInfo settings, int flags);
}
