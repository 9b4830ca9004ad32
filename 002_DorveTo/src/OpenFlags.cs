using System;

/// <summary>
/// How a file or database is opened, as bits of the native open flags.
/// </summary>
[Flags]
internal enum OpenFlags
{
    Default = 0,
    NonBlock = 0x800
}
