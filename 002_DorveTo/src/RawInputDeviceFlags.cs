using System;

/// <summary>
/// Raw-input registration flags (RIDEV_*), with the Win32 numbers.
/// </summary>
[Flags]
internal enum RawInputDeviceFlags : uint
{
    INPUTSINK = 0x00000100
}
