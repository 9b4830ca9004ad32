using System.Runtime.InteropServices;

/// <summary>
/// The native size of a struct type, computed once per type.
/// </summary>
internal static class BlittableCache<T> where T : struct
{
    private static readonly int nativeSize = Marshal.SizeOf(typeof(T));

    public static int GetNativeSize()
    {
        return nativeSize;
    }
}
