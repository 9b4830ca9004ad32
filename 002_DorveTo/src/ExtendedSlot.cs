/// <summary>
/// A Linux input key or button code (linux/input-event-codes.h), as evdev and libinput report it.
/// </summary>
internal enum ExtendedSlot
{
}
