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

    private const uint RawInputHeaderCommand = 0x10000005;

    private const uint RawInputCommand = 0x10000003;

    [DllImport("user32.dll", CharSet = CharSet.Auto, EntryPoint = "RegisterDeviceNotification", SetLastError = true)]
    internal static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr filter, DeviceNotifyFlags flags);

    [DllImport("user32.dll", EntryPoint = "UnregisterDeviceNotification", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool UnregisterDeviceNotification(IntPtr notification);

    [DllImport("user32.dll", EntryPoint = "GetRawInputDeviceList", SetLastError = true)]
    internal static extern int GetRawInputDeviceList([In, Out] HandleInfo[] devices, ref int count, int entrySize);

    [DllImport("user32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern int GetRawInputDeviceInfo(IntPtr device, RawInputDeviceInfoCommand command, [In, Out] NativeHeader2 data, ref int size);

    [DllImport("user32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
    internal static extern int GetRawInputDeviceInfo(IntPtr device, RawInputDeviceInfoCommand command, IntPtr data, ref int size);

    [DllImport("user32.dll", EntryPoint = "GetRawInputData", SetLastError = true)]
    private static extern int GetRawInputHeader(IntPtr rawInput, uint command, out MemoryRegion data, ref int size, int headerSize);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern int GetRawInputData(IntPtr rawInput, uint command, out RawInputData data, ref int size, int headerSize);

    /// <summary>
    /// Reads only the header of a raw input report; the result is the number of bytes copied.
    /// </summary>
    internal static int GetRawInputHeader(IntPtr rawInput, out MemoryRegion header)
    {
        int size = MemoryRegion.NativeSize;
        return GetRawInputHeader(rawInput, RawInputHeaderCommand, out header, ref size, MemoryRegion.NativeSize);
    }

    /// <summary>
    /// Reads a whole raw input report; the result is the number of bytes copied, or -1 on failure.
    /// </summary>
    internal static int GetRawInputData(IntPtr rawInput, out RawInputData data)
    {
        int size = RawInputData.SizeInBytes;
        return GetRawInputData(rawInput, RawInputCommand, out data, ref size, MemoryRegion.NativeSize);
    }

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool RegisterRawInputDevices(RawInputDevice[] devices, int count, int entrySize);

    [DllImport("user32.dll")]
    internal static extern IntPtr SetCapture(IntPtr window);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool ReleaseCapture();

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool SetCursorPos(int x, int y);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool GetCursorPos(ref NativeHeader point);
}
