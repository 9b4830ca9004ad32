/// <summary>
/// A joystick hat, by its number.
/// </summary>
internal enum ControlId
{
    Hat0
}
