/// <summary>
/// Four public shorts, each followed by a private reserved short field.
/// </summary>
internal struct ShortPacket {
    public short X;
    private short reserved1;
    public short Y;
    private short reserved2;
    public short Z;
    private short reserved3;
    public short W;
    private short reserved4;
}
