using System;

/// <summary>
/// The axes a mapped gamepad reports, one bit each; EntryDescriptor reads them by option value.
/// </summary>
[Flags]
internal enum ButtonFlags
{
    Option1 = 1 << 0,
    Option2 = 1 << 1,
    Option4 = 1 << 2,
    Option8 = 1 << 3,
    Option16 = 1 << 4,
    Option32 = 1 << 5,

    LeftX = Option1,
    LeftY = Option2,
    LeftTrigger = Option4,
    RightX = Option8,
    RightY = Option16,
    RightTrigger = Option32,

    // The triggers travel one way only from rest, so a released trigger reads as the lowest
    // value rather than the middle.
    AllDirections = LeftTrigger | RightTrigger
}
