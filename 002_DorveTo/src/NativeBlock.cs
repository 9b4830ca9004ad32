/// <summary>
/// The kind of device that a raw input block comes from, with the native layer's numbers.
/// </summary>
internal enum NativeBlock : uint
{
    MOUSE = 0,
    KEYBOARD = 1,
    HID = 2
}
