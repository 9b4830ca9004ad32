/// <summary>
/// The one-byte source field of a <see cref="RecordHeader"/>: the three reserved bytes after it keep
/// Flags at its native offset, so it must stay one byte wide.
/// </summary>
internal enum RecordOwner : byte
{
}
