/// <summary>
/// The usage pages of the USB HID usage tables that the input readers ask devices for.
/// </summary>
internal enum UsagePage : ushort
{
    GenericDesktop = 0x01,
    Simulation = 0x02,
    KeyboardOrKeypad = 0x07,
    Button = 0x09,
    Consumer = 0x0C,
    VendorDefinedStart = 0xFF00
}
