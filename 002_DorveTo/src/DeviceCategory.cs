/// <summary>
/// The type of an XInput controller (XINPUT_CAPABILITIES.Type, one byte).
/// </summary>
internal enum DeviceCategory : byte
{
}
