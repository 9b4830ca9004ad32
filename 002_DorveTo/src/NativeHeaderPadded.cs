/// <summary>
/// Padding occupies 17 × 2 = 34 bytes starting at offset 10, so FirstId lies at offset 44. The
/// struct totals 64 bytes, and resizing Padding moves every Id field.
/// </summary>
internal unsafe struct NativeHeaderPadded
{
    public short OffsetX;
    public short OffsetY;
    public ushort Flags;
    public ushort Kind;
    public ushort Layer;
    private fixed ushort Padding[17];
    public ushort FirstId;
    public ushort SecondId;
    public ushort ThirdId;
    public ushort FourthId;
    public ushort FifthId;
    public ushort SixthId;
    public ushort SeventhId;
    public ushort EighthId;
    public ushort NinthId;
    public ushort TenthId;
}
