/// <summary>
/// The state of a toggle setting.
/// </summary>
internal enum ToggleKind
{
    Off,
    On
}
