using System;

/// <summary>
/// The buttons of a gamepad or 3D mouse, as bits of its button state.
/// </summary>
[Flags]
internal enum GamepadButton
{
    None = 0,
    Top = 1 << 0,
    Right = 1 << 1,
    Bottom = 1 << 2,
    Left = 1 << 3,
    Middle = 1 << 4,
    Corner = 1 << 5,
    Button1 = 1 << 6,
    Button2 = 1 << 7,
    Button3 = 1 << 8,
    Button4 = 1 << 9,
    Button5 = 1 << 10
}
