/// <summary>
/// The kind of a device-change notification filter (DBT_DEVTYP_*), with the Win32 number.
/// </summary>
internal enum DeviceBroadcastType
{
    DeviceInterface = 5
}
