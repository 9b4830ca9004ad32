/// <summary>
/// The usages of the Simulation Controls page of the USB HID usage tables that the joystick reader
/// maps to axes.
/// </summary>
internal enum SimulationUsage : ushort
{
    Rudder = 0xBA,
    Throttle = 0xBB
}
