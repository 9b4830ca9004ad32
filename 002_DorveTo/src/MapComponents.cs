using System;

/// <summary>
/// The parts of an XKB keyboard map that XkbGetMap and XkbGetKeyboard are asked for (a bit mask).
/// </summary>
[Flags]
internal enum MapComponents : uint
{
}
