using System.Runtime.InteropServices;

/// <summary>
/// The HID part of a raw input report (RAWHID): the size of one report, the report count and the
/// first byte of the report data.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct RawHid
{
    internal int SizeHid;
    internal int Count;
    internal byte RawData;
}
