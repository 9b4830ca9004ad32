/// <summary>
/// A record header with a uint size, a short kind, a RecordType and a flags byte, in declared
/// order.
/// </summary>
internal struct NativeRecordHeader
{
    public uint Size;
    public short Kind;
    public RecordType Type;
    public byte Flags;
}
