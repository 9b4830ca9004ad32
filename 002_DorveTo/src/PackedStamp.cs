/*
 * Handle, three 16-bit values and two bytes packed to 2-byte alignment: 16 bytes on 64-bit, 12 on
 * 32-bit.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 2)]
internal struct PackedStamp
{
    public nint Handle;
    public ushort Value1;
    public ushort Value2;
    public ushort Value3;
    public byte Flag1;
    public byte Flag2;
}
