/// <summary>
/// Surface info whose two private padding bytes sit between Status and Extra; removing them would
/// shift the offset of Extra.
/// </summary>
internal struct NativeSurfaceInfo2
{
    public MessageKind Header;
    public uint Value1;
    public uint Value2;
    public StyleKind Style;
    public byte Status;
    private byte padding1;
    private byte padding2;
    public SnapshotEntry Extra;
}
