/// <summary>
/// The subtype of an XInput controller (XINPUT_CAPABILITIES.SubType, one byte).
/// </summary>
internal enum DeviceSubCategory : byte
{
}
