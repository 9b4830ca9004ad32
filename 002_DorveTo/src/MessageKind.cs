/// <summary>
/// The kind of an event of the native window layer, with that layer's event numbers.
/// </summary>
internal enum MessageKind : uint
{
    WindowEvent = 0x200,
    KeyDown = 0x300,
    KeyUp = 0x301,
    TextInput = 0x303,
    MouseMotion = 0x400,
    MouseButtonDown = 0x401,
    MouseButtonUp = 0x402,
    MouseWheel = 0x403,
    DropFile = 0x1000
}
