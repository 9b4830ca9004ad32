using System;

/// <summary>
/// The state bits of a display device as EnumDisplayDevices reports them (DISPLAY_DEVICE.StateFlags).
/// </summary>
[Flags]
internal enum DisplayDeviceFlags
{
    AttachedToDesktop = 0x1,
    PrimaryDevice = 0x4
}
