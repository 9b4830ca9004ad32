/// <summary>
/// The usages of the Consumer page of the USB HID usage tables that the mouse reader reads:
/// horizontal scrolling (AC Pan).
/// </summary>
internal enum ConsumerUsage : ushort
{
    ACPan = 0x0238
}
