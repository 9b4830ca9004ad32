using System.Runtime.InteropServices;

/// <summary>
/// Native sizes of the structs handed to Win32.
/// </summary>
internal static class NativeStructSize
{
    internal static int SizeOf<T>(T value) where T : struct
    {
        return Marshal.SizeOf(value);
    }
}
