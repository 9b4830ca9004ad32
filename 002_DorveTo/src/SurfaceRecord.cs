/// <summary>
/// Starts with the same three fields as TinRecord, then adds a byte Kind and a short Code. Private
/// padding fields fill out the bytes after each of these two.
/// </summary>
internal struct SurfaceRecord
{
    public MessageKind Handle;
    public uint Flags;
    public int Size;
    public byte Kind;
    private byte padding1;
    private byte padding2;
    private byte padding3;
    public short Code;
    private ushort padding4;
}
