/// <summary>
/// The Windows virtual-key code of a raw keyboard report as LayoutCell holds it; nothing reads a
/// single key yet.
/// </summary>
internal enum CellOwner : ushort
{
}
