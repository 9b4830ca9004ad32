using System;
using System.Runtime.InteropServices;

/// <summary>
/// One raw-input registration (RAWINPUTDEVICE): a Generic Desktop usage, the flags and the window
/// that receives the input.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct RawInputDevice
{
    private const ushort GenericDesktopPage = 0x01;

    internal ushort UsagePage;
    internal GenericDesktopUsage Usage;
    internal RawInputDeviceFlags Flags;
    internal IntPtr Target;

    internal RawInputDevice(GenericDesktopUsage usage, RawInputDeviceFlags flags, IntPtr target)
    {
        UsagePage = GenericDesktopPage;
        Usage = usage;
        Flags = flags;
        Target = target;
    }
}
