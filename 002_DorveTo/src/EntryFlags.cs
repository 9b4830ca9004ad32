using System;

/// <summary>
/// The buttons a mapped gamepad reports, one bit each; EntryDescriptor reads them by bit value.
/// </summary>
[Flags]
internal enum EntryFlags
{
    Bit1 = 1 << 0,
    Bit2 = 1 << 1,
    Bit4 = 1 << 2,
    Bit8 = 1 << 3,
    Bit16 = 1 << 4,
    Bit32 = 1 << 5,
    Bit64 = 1 << 6,
    Bit128 = 1 << 7,
    Bit256 = 1 << 8,
    Bit512 = 1 << 9,
    Bit2048 = 1 << 11,
    Bit4096 = 1 << 12,
    Bit8192 = 1 << 13,
    Bit16384 = 1 << 14,
    Bit32768 = 1 << 15,

    DPadUp = Bit1,
    DPadDown = Bit2,
    DPadLeft = Bit4,
    DPadRight = Bit8,
    Start = Bit16,
    Back = Bit32,
    LeftThumb = Bit64,
    RightThumb = Bit128,
    LeftShoulder = Bit256,
    RightShoulder = Bit512,
    Guide = Bit2048,
    A = Bit4096,
    B = Bit8192,
    X = Bit16384,
    Y = Bit32768
}
