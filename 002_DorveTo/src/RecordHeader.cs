/// <summary>
/// Header with kind, length, offset and owner, followed by reserved bytes around a short flags
/// field.
/// </summary>
internal struct RecordHeader
{
    public MessageKind Header;
    public uint Length;
    public int Offset;
    public RecordOwner Owner;
    private byte reserved1;
    private byte reserved2;
    private byte reserved3;
    public short Flags;
    private ushort reserved4;
}
