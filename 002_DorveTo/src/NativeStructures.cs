/*
 * Value layouts for native interop: cursor, viewport and glyph metrics, a font header with an
 * inline fixed buffer, device-context and window state, drawing state, handle pairs, a window-info
 * class and several handle records. C# structs default to sequential layout, so the field order
 * here is the memory order when the structs are passed to native code; reordering or inserting
 * fields changes the offsets.
 */
using System.Runtime.InteropServices;

internal struct CursorPosition
{
    public int Row;
    public int Column;
}

internal struct ViewportRect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

internal struct GlyphMetrics
{
    public int Width;
    public int Height;
    public int BearingX;
    public int BearingY;
    public int Advance;
}

/// <summary>
/// The struct must be unsafe because of the fixed sbyte buffer: Bounds holds 32 signed bytes stored
/// inline, and reading it needs an unsafe or fixed context.
/// </summary>
internal unsafe struct FontHeader
{
    public uint Version;
    public ushort Revision;
    public ushort Flags;
    public ushort MacStyle;
    public ushort LowestPpem;
    public ushort FontDirectionHint;
    public ushort IndexToLocFormat;
    public ushort GlyphDataFormat;
    public ushort MaxPointsPerGlyph;
    public ushort MaxContours;
    public ushort MaxComponentDepth;
    public int CheckSumAdjustment;
    public uint Created;
    public uint Modified;
    public fixed sbyte Bounds[32];
}

internal struct DeviceContextInfo
{
    public NativeEventType Handle;
    public nint Width;
    public bool IsVisible;
    public nint OriginX;
    public nint OriginY;
    public nint ClipLeft;
    public nint ClipTop;
    public nint ClipRight;
    public nint ClipBottom;
}

/// <summary>
/// The fields are private, so code outside the struct cannot set them by name.
/// </summary>
internal struct NativeWindowState
{
    private TreeNode3 Node;
    private nint Handle;
    private nint Parent;
    private int X;
    private int Y;
    private int Width;
    private int Height;
    private int MinWidth;
    private int MinHeight;
    private nint Data;
    private nint Context;
    private nuint Style;
    private nuint ExStyle;
    private int Id;
    private int State;
    private int Flags;
    private bool IsActive;
    private long Timestamp;
}

internal struct NativeRect
{
    public NativeEventType Handle;
    public nint Context;
    public bool IsValid;
    public nint Left;
    public nint Top;
    public int Width;
    public int Height;
}

internal struct DrawState
{
    public DocumentHandle Brush;
    public int X;
    public int Y;
    public nint Handle;
    public double Scale;
    public double Offset;
    public double Angle;
    public int Mode;
    public NativeFont Font;
}

internal struct NativeHandlePair
{
    public int Id;
    public nint Handle;
}

/// <summary>
/// NativeWindowInfo is a reference type, so its StructLayout attribute is what fixes the field
/// order for marshalling; as a formatted class it is passed to native code by reference.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public sealed class NativeWindowInfo
{
    public int Size;
    public string Title;
    public string ClassName;
    public string Path;
    public string Hint;
    public string Label;
    public int Flags;
    public nint Handle;
    public int Style;
    public nint Parent;
    public int Count;
    public nint Owner;
}

/// <summary>
/// 24 pointer-sized slots give a size of 24 × IntPtr.Size: 192 bytes in a 64-bit process and 96
/// bytes in a 32-bit one.
/// </summary>
internal struct NativeBlock2
{
    public nint Slot01;
    public nint Slot02;
    public nint Slot03;
    public nint Slot04;
    public nint Slot05;
    public nint Slot06;
    public nint Slot07;
    public nint Slot08;
    public nint Slot09;
    public nint Slot10;
    public nint Slot11;
    public nint Slot12;
    public nint Slot13;
    public nint Slot14;
    public nint Slot15;
    public nint Slot16;
    public nint Slot17;
    public nint Slot18;
    public nint Slot19;
    public nint Slot20;
    public nint Slot21;
    public nint Slot22;
    public nint Slot23;
    public nint Slot24;
}

internal struct NativeHandleInfo
{
    public NativeObjectHandle Handle;
    public uint Flags;
    public nint Context;
}

internal struct NativeGlyphRecord
{
    public MessageKind Handle;
    public uint Flags;
    public int Index;
    public NativeGlyphStyle Style;
    public StyleKind Mode;
    /// <summary>
    /// The two private reserved bytes sit at the end of the layout.
    /// </summary>
    private byte Reserved1;
    private byte Reserved2;
}

internal struct NativeLayout
{
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public int Count;
    public nint Handle;
    public NativeLayoutInfo Info;
}
