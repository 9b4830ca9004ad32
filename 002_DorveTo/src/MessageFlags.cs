using System;

/// <summary>
/// The events a native poll waits for and reports, as bits of the native poll flags.
/// </summary>
[Flags]
internal enum MessageFlags : short
{
    None = 0,
    Input = 0x1,
    Error = 0x8,
    HangUp = 0x10
}
