/// <summary>
/// The flags of XInputGetCapabilities; None asks for every kind of controller.
/// </summary>
internal enum ReservedFlags : uint
{
    None = 0,
}
