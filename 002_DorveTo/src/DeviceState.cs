/// <summary>
/// The state of one game controller or joystick as last read: connection, axes, buttons and hat.
/// </summary>
internal struct DeviceState
{
}
