/// <summary>
/// HID usages of the Generic Desktop page (0x01), with the numbers of the HID usage tables.
/// </summary>
internal enum GenericDesktopUsage : ushort
{
    Joystick = 0x04,
    GamePad = 0x05,
    Mouse = 0x02,
    Keyboard = 0x06,
    MultiAxisController = 0x08,
    X = 0x30,
    Y = 0x31,
    Z = 0x32,
    Wheel = 0x38,
    Hatswitch = 0x39
}
