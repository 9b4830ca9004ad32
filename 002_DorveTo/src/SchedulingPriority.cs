/// <summary>
/// Whether a macOS event tap may change the events it sees (CGEventTapOptions); the HID input manager
/// only listens.
/// </summary>
internal enum SchedulingPriority
{
    ListenOnly = 1
}
