using System.Runtime.InteropServices;

/// <summary>
/// One raw input report (RAWINPUT): the header, then the mouse, keyboard or HID data.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct RawInputData
{
    internal MemoryRegion Header;
    internal OverlayUnion Data;

    public static readonly int SizeInBytes = BlittableCache<RawInputData>.GetNativeSize();
}
