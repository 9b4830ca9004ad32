using System;
using System.Runtime.InteropServices;

/// <summary>
/// The macOS CGL pixel format calls the Cocoa GL context uses to probe for and describe a pixel
/// format.
/// </summary>
internal static class XlibInterop
{
    private const string Library = "/System/Library/Frameworks/OpenGL.framework/Versions/Current/OpenGL";

    /// <summary>
    /// Integer attributes of a pixel format (CGLPixelFormatAttribute).
    /// </summary>
    internal enum WindowAttributeKind
    {
        ColorSize = 8,
        DepthSize = 12,
        StencilSize = 13,
        AccumSize = 14,
        Samples = 56
    }

    /// <summary>
    /// Boolean attributes of a pixel format (CGLPixelFormatAttribute).
    /// </summary>
    internal enum PropertyAttributeKind
    {
        DoubleBuffer = 5,
        Stereo = 6
    }

    [DllImport(Library, EntryPoint = "CGLChoosePixelFormat")]
    public static extern int ChoosePixelFormat(int[] attributes, ref IntPtr pixelFormat, ref int count);

    [DllImport(Library, EntryPoint = "CGLDestroyPixelFormat")]
    public static extern int DestroyPixelFormat(IntPtr pixelFormat);

    [DllImport(Library, EntryPoint = "CGLGetPixelFormat")]
    public static extern IntPtr GetPixelFormat(IntPtr context);

    [DllImport(Library, EntryPoint = "CGLDescribePixelFormat")]
    private static extern int Describe(IntPtr pixelFormat, int screen, int attribute, out int value);

    public static int DescribePixelFormat(IntPtr pixelFormat, int screen, WindowAttributeKind attribute, out int value)
    {
        return Describe(pixelFormat, screen, (int)attribute, out value);
    }

    public static int DescribePixelFormat(IntPtr pixelFormat, int screen, PropertyAttributeKind attribute, out bool value)
    {
        int result = Describe(pixelFormat, screen, (int)attribute, out int number);
        value = number != 0;
        return result;
    }
}
