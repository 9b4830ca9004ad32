using System.Runtime.InteropServices;

/// <summary>
/// The native sizes of the structs that Win32 calls take together with their size.
/// </summary>
internal static class NativeStructSizes
{
    internal static readonly short ShortStructSize = (short)Marshal.SizeOf(typeof(NativeTextMetrics));

    internal static readonly int FourthStructSize = Marshal.SizeOf(typeof(RawInputDevice));

    internal static readonly int FifthStructSize = Marshal.SizeOf(typeof(HandleInfo));

    internal static readonly int SixthStructSize = Marshal.SizeOf(typeof(NativeHeader2));
}
