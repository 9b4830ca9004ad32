using System;

/// <summary>
/// The modifier keys held during a key event of the windowing library (the 16-bit modifier field of
/// SnapshotEntry), one bit for each left and right key; KeyMapper.MapModifiers folds the pairs.
/// </summary>
[Flags]
internal enum SnapshotMeta : ushort
{
    None = 0,
    LeftShift = 0x0001,
    RightShift = 0x0002,
    LeftCtrl = 0x0040,
    RightCtrl = 0x0080,
    LeftAlt = 0x0100,
    RightAlt = 0x0200
}
