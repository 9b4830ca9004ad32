using System;

/// <summary>
/// The flags of a raw keyboard report (RI_KEY_*: break, E0 and E1 prefixes) as LayoutCell holds
/// them; nothing reads a single flag yet.
/// </summary>
[Flags]
internal enum CellParent : ushort
{
}
