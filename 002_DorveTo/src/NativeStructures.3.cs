/*
 * Declares value types laid out for exchange with native code. Structs without a layout attribute
 * get sequential layout, so field order fixes memory order and the private reserved fields keep
 * their slots. NativeEventRecord instead pins every field to an explicit byte offset.
 */
using System.Runtime.InteropServices;

internal unsafe struct StateBlock
{
    public MessageKind Kind;
    public uint Flags;
    public uint Length;
    /// <summary>
    /// Payload is a 32-byte buffer stored inline in the struct; fixed buffers are not
    /// bounds-checked, so indexes must stay within 0 to 31.
    /// </summary>
    public fixed byte Payload[32];
}

internal struct PointPair
{
    public Point22 First;
    public Point22 Second;
}

internal struct RecordHeader2
{
    public MessageKind Id;
    public uint Flags;
    public uint Offset;
    public uint Size;
    public LineKind Owner;
    public StyleKind Kind;
    public byte State;
    private byte reserved;
    public int Index;
    public int Count;
}

/// <summary>
/// The bool fields are marshalled as one byte each through U1, which matches their one-byte
/// spacing; without U1 a bool marshals as four bytes and would overlap the next field.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct NativeEventRecord
{
    [FieldOffset(0)]
    public UsagePage Page;

    [FieldOffset(2)]
    public byte Status;

    [FieldOffset(3)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsEnabled;

    [FieldOffset(4)]
    public ushort Port;

    [FieldOffset(6)]
    public short Delta;

    [FieldOffset(8)]
    public ushort Code;

    [FieldOffset(10)]
    public ushort Mode;

    [FieldOffset(12)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsReady;

    [FieldOffset(13)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsActive;

    [FieldOffset(14)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsLocked;

    [FieldOffset(15)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsSelected;

    [FieldOffset(16)]
    [MarshalAs(UnmanagedType.U1)]
    public bool IsHidden;

    [FieldOffset(17)]
    private byte reserved;

    [FieldOffset(18)]
    public short Offset16;

    [FieldOffset(20)]
    public short Offset20;

    [FieldOffset(32)]
    public int Left;

    [FieldOffset(36)]
    public int Top;

    [FieldOffset(40)]
    public int Right;

    [FieldOffset(44)]
    public int Bottom;

    [FieldOffset(48)]
    public int Width;

    [FieldOffset(52)]
    public int Height;

    /// <summary>
    /// Native and Alternate both start at byte 56, so they are two views of the same bytes, and
    /// writing one changes what the other reads.
    /// </summary>
    [FieldOffset(56)]
    public ShortVector Native;

    [FieldOffset(56)]
    public ShortPacket Alternate;
}

/// <summary>
/// The garbage collector does not track this pointer, so the memory it names must stay allocated,
/// or pinned if it is managed, for as long as this struct is used.
/// </summary>
internal unsafe struct NativeHandleRef
{
    public byte* Pointer;
    public int Length;
}

internal struct TimedPoint
{
    public long Timestamp;
    public int X;
    public int Y;
}

internal struct SurfaceRecord2
{
    public MessageKind Kind;
    public uint Flags;
    public int Size;
    public byte State;
    public byte Style;
    private byte reserved1;
    private byte reserved2;
}

internal struct SurfaceStyleRecord
{
    public uint Source;
    public uint Target;
    public uint Fill;
    public uint Stroke;
    public byte Opacity;
    public unsafe fixed byte Pattern[32];
    public int Width;
    public int Height;
}

internal struct NamedHandle
{
    /// <summary>
    /// The string field makes this struct non-blittable, so the marshaller copies and converts it
    /// instead of passing it in place.
    /// </summary>
    public string Name;
    public nint Handle;
    public int Size;
    public nint Context;
}

internal struct PointState
{
    internal int X;
    internal int Y;
    internal int Z;
    internal bool IsSet;
}

internal unsafe struct NativeThreadInfo
{
    internal nint Handle;
    internal ushort Flags;
    internal ushort Kind;
    internal byte Mode;
    internal byte Priority;
    internal nint Context;
    internal nint Data;
    internal nint Size;
    internal nint Extra;
    internal nint Parent;
    internal nint Next;
    internal nint Tail;
}

internal struct NativeBufferState
{
    public NativeEventType Header;
    public nint Handle;
    /// <summary>
    /// Unlike the U1 fields in NativeEventRecord, this bool has no MarshalAs, so it marshals as a
    /// four-byte value by default.
    /// </summary>
    public bool IsOpen;
    public nint Buffer;
    public nint Length;
    public nint Capacity;
    public int Flags;
    public nint Context;
    public nint Cursor;
    public nint Position;
    public nint Reserved;
    public nint Tag;
}

internal struct PointRecord
{
    public MessageKind Kind;
    public uint Flags;
    public int Size;
    public byte State;
    private byte reserved1;
    private byte reserved2;
    private byte reserved3;
    public short X;
    public short Y;
}
