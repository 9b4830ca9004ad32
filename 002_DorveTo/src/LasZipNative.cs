using System;
using System.Runtime.InteropServices;

/// <summary>
/// Cdecl bindings to the 64-bit LASzip library. The wrappers turn any non-zero status into a
/// LasZipException that carries the library's error text.
/// </summary>
internal sealed class LasZipNative
{
    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int laszip_get_version(out byte major, out byte minor, out ushort revision, out ulong build);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int laszip_create(out IntPtr pointer);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_get_error(IntPtr pointer, out IntPtr error);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int laszip_get_warning(IntPtr pointer, out IntPtr warning);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_clean(IntPtr pointer);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_destroy(IntPtr pointer);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe int laszip_get_point_pointer(IntPtr pointer, out BitPackedHeader* point);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_get_header_pointer(IntPtr pointer, out IntPtr header);

    /// <summary>
    /// The file name crosses as a byte array produced by StringMarshaler.
    /// </summary>
    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_open_reader(IntPtr pointer, byte[] fileName, ref bool isCompressed);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern int laszip_close_reader(IntPtr pointer);

    [DllImport("LASzip64.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int laszip_read_point(IntPtr pointer);

    public static int GetError(IntPtr pointer, out string error)
    {
        var result = laszip_get_error(pointer, out var errorPointer);

        error = StringMarshaler.ToManagedString(errorPointer);

        return result;
    }

    public static void Clean(IntPtr pointer)
    {
        var result = laszip_clean(pointer);
        ManageLasException(pointer, result);
    }

    public static void Destroy(IntPtr pointer)
    {
        var result = laszip_destroy(pointer);
        ManageLasException(pointer, result);
    }

    public static unsafe void GetPointPointer(IntPtr pointer, out BitPackedHeader* point)
    {
        var num = laszip_get_point_pointer(pointer, out point);
        ManageLasException(pointer, num);
    }

    public static void GetHeaderPointer(IntPtr pointer, out IntPtr header)
    {
        var result = laszip_get_header_pointer(pointer, out header);
        ManageLasException(pointer, result);
    }

    public static void OpenReader(IntPtr pointer, string fileName, ref bool isCompressed)
    {
        var result = laszip_open_reader(pointer, StringMarshaler.ToNativeBytes(fileName), ref isCompressed);
        ManageLasException(pointer, result);
    }

    public static void CloseReader(IntPtr pointer)
    {
        var result = laszip_close_reader(pointer);

        // A status of 1 is accepted here as well as 0, so closing does not throw in that case.
        if (result == 1)
        {
            return;
        }

        ManageLasException(pointer, result);
    }

    public static void ReadPoint(IntPtr pointer)
    {
        var result = laszip_read_point(pointer);
        ManageLasException(pointer, result);
    }

    /// <summary>
    /// Each axis computes Origin times the raw value plus Scale. For example, OriginX 0.01,
    /// FirstValue 12345 and ScaleX 500000 give 500123.45. The result order is x, y, z.
    /// </summary>
    public static double[] ToWorldCoordinates(BitPackedHeader point, NativeDeviceInfo header)
    {
        var array = new double[3];
        var num = header.OriginX * point.FirstValue;
        array[0] = num + header.ScaleX;
        array[1] = header.OriginY * point.SecondValue + header.ScaleY;
        array[2] = header.OriginZ * point.ThirdValue + header.ScaleZ;
        return array;
    }

    private static void ManageLasException(IntPtr pointer, int result)
    {
        if (result == 0)
        {
            return;
        }

        // The status returned by GetError is ignored, and its message is used as it is.
        GetError(pointer, out var message);
        throw new LasZipException(message);
    }
}
