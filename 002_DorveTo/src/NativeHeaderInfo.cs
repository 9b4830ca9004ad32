/*
 * Defines a sequential-layout class for passing a header to native code. Its fields marshal in the
 * order they are declared, and the two strings marshal as fixed inline buffers. The constructor
 * stores the structure's own marshaled size in Reserved1.
 */
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
internal sealed class NativeHeaderInfo
{
  /// <summary>
  /// ByValTStr with SizeConst 32 marshals the string as an inline buffer of 32 characters,
  /// terminator included. Longer text is cut off. CharSet.Auto picks the character width for the
  /// platform.
  /// </summary>
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
  internal string Name;
  internal short Kind;
  internal short Level;
  private short Reserved1;
  internal short Flags;
  internal int Id;
  internal NativeHeader Header;
  internal int OffsetX;
  internal int OffsetY;
  internal short Stride;
  internal short Channels;
  internal short Depth;
  internal short Alignment;
  internal short Padding;
  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
  internal string Label;
  internal short Index;
  internal int Sequence;
  internal int Timestamp;
  internal int Capacity;
  internal int Offset;
  internal int Length;
  internal int Start;
  internal int End;
  internal int Mode;
  internal int Ratio;
  internal int Threshold;
  internal int Bound;
  internal int Extent;
  internal int Tag;

  internal NativeHeaderInfo()
  {
    // Marshal.SizeOf gives the unmanaged size of this layout. The result is narrowed to short.
    Reserved1 = (short)System.Runtime.InteropServices.Marshal.SizeOf((object)this);
  }
}
