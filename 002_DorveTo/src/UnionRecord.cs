/// <summary>
/// Explicit layout that places each field at a fixed byte offset, so the struct matches an external
/// binary record whose last field ends at byte 24.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
struct UnionRecord {
    [System.Runtime.InteropServices.FieldOffset(0)]
    public MouseStateFlags Header;
    /// <summary>
    /// Payload has two bytes before Flags starts at offset 6; a MouseButtonFlags wider than two
    /// bytes would overlap Flags.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(4)]
    public MouseButtonFlags Payload;
    [System.Runtime.InteropServices.FieldOffset(6)]
    public ushort Flags;
    /// <summary>
    /// Length, Tag, Code and Extra follow as four-byte fields, running from offset 8 to 24.
    /// </summary>
    [System.Runtime.InteropServices.FieldOffset(8)]
    public uint Length;
    [System.Runtime.InteropServices.FieldOffset(12)]
    public int Tag;
    [System.Runtime.InteropServices.FieldOffset(16)]
    public int Code;
    [System.Runtime.InteropServices.FieldOffset(20)]
    public uint Extra;
}
