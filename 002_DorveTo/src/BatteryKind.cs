/// <summary>
/// The battery type of an XInput controller (XINPUT_BATTERY_INFORMATION.BatteryType, one byte).
/// </summary>
internal enum BatteryKind : byte
{
}
