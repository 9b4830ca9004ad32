/// <summary>
/// The status code that each hid.dll HidP_ call of <see cref="HidNativeMethods"/> returns.
/// </summary>
internal enum HidStatus : uint
{
    Success = 0x00110000,
}
