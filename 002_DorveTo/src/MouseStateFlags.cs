using System;

/// <summary>
/// The movement flags of a raw mouse report (MOUSE_MOVE_*), with the Win32 numbers.
/// </summary>
[Flags]
internal enum MouseStateFlags : ushort
{
    MoveAbsolute = 0x0001
}
