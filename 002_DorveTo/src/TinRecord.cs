/// <summary>
/// Three-field header of a MessageKind handle, unsigned flags and an int size, which SurfaceRecord
/// repeats in the same order.
/// </summary>
internal struct TinRecord
{
    public MessageKind Handle;
    public uint Flags;
    public int Size;
}
