/*
 * Sequential header of indices, unsigned counts, a handle and a tag, ending in a 32-byte overlay.
 */
using System.Runtime.InteropServices;

internal struct PackedHeader
{
    public int FirstIndex;
    public int SecondIndex;
    public uint FirstCount;
    public uint SecondCount;
    public nint Handle;
    public int Tag;
    public PackedHeader.OverlayFlags Flags;

    [StructLayout(LayoutKind.Explicit)]
    internal struct OverlayFlags
    {
        [FieldOffset(0)]
        public byte FirstByte;

        /// <summary>
        /// Offset 31 makes OverlayFlags 32 bytes long; bytes 1 through 30 have no named field.
        /// </summary>
        [FieldOffset(31)]
        public byte LastByte;
    }
}
