/// <summary>
/// The kind of joystick control that a DisplayTag names.
/// </summary>
internal enum DisplayKind
{
    Axis,
    Button,
    Hat
}
