/// <summary>
/// What the recipient handed to RegisterDeviceNotification is (DEVICE_NOTIFY_*), with the Win32
/// number.
/// </summary>
internal enum DeviceNotifyFlags
{
    WindowHandle = 0
}
