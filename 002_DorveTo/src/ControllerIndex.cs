/// <summary>
/// The user index of an XInput controller (0 to 3).
/// </summary>
internal enum ControllerIndex : uint
{
}
