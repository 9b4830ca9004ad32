/// <summary>
/// Plain value layout made of a MessageKind handle, unsigned flags and count, a nested FixedBuffer,
/// and integer width and height. FixedBuffer declares one byte field, but its sequential layout
/// attribute forces its size to 32 bytes.
/// </summary>
internal struct ArcRecord
{
    public MessageKind Handle;
    public uint Flags;
    public uint Count;
    public ArcRecord.FixedBuffer Block;
    public int Width;
    public int Height;

    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    [System.Runtime.CompilerServices.UnsafeValueType]
    public struct FixedBuffer
    {
        public byte Value;
    }
}
