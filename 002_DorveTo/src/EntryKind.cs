/// <summary>
/// The kind of input device that an EntryDescriptor describes; it is kept in a byte.
/// </summary>
internal enum EntryKind : byte
{
    Unknown,
    GamePad
}
