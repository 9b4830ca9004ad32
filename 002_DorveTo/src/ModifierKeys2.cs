using System;

/// <summary>
/// The modifier keys held, without telling left from right.
/// </summary>
[Flags]
internal enum ModifierKeys2
{
    Alt = 1 << 0,
    Control = 1 << 1,
    Shift = 1 << 2
}
