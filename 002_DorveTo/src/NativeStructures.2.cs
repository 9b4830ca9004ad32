/*
 * Declares the managed layouts and the callback signature used for native interop: a tightly
 * packed geometry header that holds a raw pointer, a device description with fixed-size inline
 * strings and arrays, and small window and region records. Structs use sequential layout by
 * default in C#, so field order here is the order in native memory.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Pack = 1 removes padding, so each field starts right after the previous one; the pointer field's
/// size still depends on whether the process is 32- or 64-bit.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal unsafe struct GeometryHeader
{
    public ScreenRect FirstVertex;
    public ScreenRect SecondVertex;
    public ScreenRect ThirdVertex;
    public MeshBuffer* MeshData;
}

/// <summary>
/// Winapi selects the platform's default calling convention; a delegate instance passed to native
/// code must stay referenced from managed code for as long as native code may call it.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void NativeEventCallback(NativeDeviceContext context, NativeEventData data, int code, NativeHookFlags flags, int value, IntPtr wParam, IntPtr lParam);

internal struct NativeDeviceInfo
{
    public ushort Version;
    public ushort Revision;
    public uint BuildNumber;
    public ushort Flags;
    public ushort Attributes;
    /// <summary>
    /// Marshaled as an inline buffer of 8 characters that includes the terminating null, so at most
    /// 7 characters survive.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
    public string ProductCode;
    public byte Channel;
    public byte Locale;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string Title;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string Description;
    public ushort Width;
    public ushort Height;
    public ushort Depth;
    public uint Timestamp;
    public uint Checksum;
    public byte Status;
    public ushort Mode;
    public uint Reserved;
    /// <summary>
    /// Marshaled inline as exactly 5 elements, not as a pointer to an array.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public uint[] Offsets;
    public double OriginX;
    public double OriginY;
    public double OriginZ;
    public double ScaleX;
    public double ScaleY;
    public double ScaleZ;
    public double MinX;
    public double MinY;
    public double MinZ;
    public double MaxX;
    public double MaxY;
    public double MaxZ;
    public ulong DataOffset;
    public ulong DataLength;
    public uint Tag;
    public ulong Key;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
    public ulong[] Slots;
    public uint SlotCount;
    public IntPtr Buffer;
    public IntPtr Context;
    public uint BufferSize;
    public IntPtr UserData;
}

internal struct NativeWindowInfo5
{
    public int Style;
    public IntPtr Handle;
    /// <summary>
    /// In a struct, a bool marshals by default as a 4-byte Win32 BOOL, not as a single byte.
    /// </summary>
    public bool IsVisible;
    public IntPtr Parent;
    public int PositionX;
    public int PositionY;
    public uint Flags;
    public IntPtr Cookie;
}

internal struct NativeRegion2
{
    public uint Kind;
    public uint Flags;
    public IntPtr Handle;
    public uint Length;
}
