using System;

/// <summary>
/// The button and wheel transitions of a raw mouse report (RI_MOUSE_*), with the Win32 numbers.
/// </summary>
[Flags]
internal enum MouseButtonFlags : ushort
{
    LeftButtonDown = 0x0001,
    LeftButtonUp = 0x0002,
    RightButtonDown = 0x0004,
    RightButtonUp = 0x0008,
    MiddleButtonDown = 0x0010,
    MiddleButtonUp = 0x0020,
    Button4Down = 0x0040,
    Button4Up = 0x0080,
    Button5Down = 0x0100,
    Button5Up = 0x0200,
    Wheel = 0x0400,
    HorizontalWheel = 0x0800
}
