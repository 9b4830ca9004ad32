/// <summary>
/// The charge of an XInput controller's battery (XINPUT_BATTERY_INFORMATION.BatteryLevel, one
/// byte).
/// </summary>
internal enum BatteryLevel : byte
{
}
