using System;

/// <summary>
/// How a native window is created, as bits of the native layer's window flags.
/// </summary>
[Flags]
internal enum CreateFlags : uint
{
    None = 0,
    Fullscreen = 0x1,
    FixedWindow = 0x20
}
