/// <summary>
/// The kind tag that heads a native record; read as a 32-bit value.
/// </summary>
internal enum MessageKind : uint
{
}
