/// <summary>
/// What GetRawInputDeviceInfo returns (RIDI_*), with the Win32 numbers.
/// </summary>
internal enum RawInputDeviceInfoCommand : uint
{
    DeviceName = 0x20000007,
    DeviceInfo = 0x2000000b
}
