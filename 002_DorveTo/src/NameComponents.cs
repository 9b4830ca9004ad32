using System;

/// <summary>
/// The XKB symbolic names that XkbGetNames is asked for (a bit mask).
/// </summary>
[Flags]
internal enum NameComponents : uint
{
}
