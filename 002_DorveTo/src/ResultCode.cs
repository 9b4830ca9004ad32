/// <summary>
/// The result of an XInput call; anything but Success means the call failed (no controller at
/// that index, for one).
/// </summary>
internal enum ResultCode : uint
{
    Success = 0,
}
