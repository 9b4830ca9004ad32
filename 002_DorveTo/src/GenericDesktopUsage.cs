/// <summary>
/// The usages of the Generic Desktop page of the USB HID usage tables that the input readers ask
/// devices for.
/// </summary>
internal enum GenericDesktopUsage : ushort
{
    Mouse = 0x02,
    Joystick = 0x04,
    GamePad = 0x05,
    Keyboard = 0x06,
    MultiAxisController = 0x08,
    X = 0x30,
    Y = 0x31,
    Z = 0x32,
    Wheel = 0x38,
    Hatswitch = 0x39
}
