/// <summary>
/// The type field of a native record header.
/// </summary>
internal enum RecordType
{
}
