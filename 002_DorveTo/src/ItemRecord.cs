/// <summary>
/// Record holding a kind, length, id, flag and style, followed by two private bytes.
/// </summary>
internal struct ItemRecord
{
    public MessageKind Kind;
    public uint Length;
    public int Id;
    public byte Flag;
    public StyleKind Style;
    private byte _reserved1;
    private byte _reserved2;
}
