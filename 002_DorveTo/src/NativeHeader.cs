using System.Runtime.InteropServices;

/// <summary>
/// A point in screen pixels as Win32 passes it (POINT): a cursor position, a display's position
/// on the desktop.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct NativeHeader
{
    internal int X;
    internal int Y;
}
