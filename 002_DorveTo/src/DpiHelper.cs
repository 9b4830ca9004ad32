/*
 * Works out the screen's DPI once, when the type is first used, as a whole percentage of 96, and
 * serves that value from GetDpiScale.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

internal static class DpiHelper
{
    private static readonly int dpiScale;

    [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
    internal static extern IntPtr GetDC(IntPtr windowHandle);

    [DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
    internal static extern int ReleaseDC(IntPtr windowHandle, IntPtr deviceContext);

    [DllImport("gdi32.dll", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
    internal static extern int GetDeviceCaps(IntPtr deviceContext, int index);

    [DllImport("user32.dll", ExactSpelling = true)]
    internal static extern bool IsProcessDPIAware();

    /// <summary>
    /// Gets the whole screen's device context by passing a zero handle to GetDC. Indices 88 and 90
    /// are the Win32 LOGPIXELSX and LOGPIXELSY values. If no context is returned, both axes fall
    /// back to 96, so the scale becomes 100.
    /// </summary>
    static DpiHelper()
    {
        IntPtr intPtr = DpiHelper.GetDC(IntPtr.Zero);
        double num;
        double num2;
        if (intPtr != IntPtr.Zero)
        {
            num = (double)DpiHelper.GetDeviceCaps(intPtr, 88);
            num2 = (double)DpiHelper.GetDeviceCaps(intPtr, 90);
            DpiHelper.ReleaseDC(IntPtr.Zero, intPtr);
        }
        else
        {
            num = 96.0;
            num2 = 96.0;
        }
        // The int cast truncates: 144 DPI gives 150, and 120 DPI gives 125. The smaller of the two
        // axes wins.
        int val = (int)(100.0 * (num / 96.0));
        int val2 = (int)(100.0 * (num2 / 96.0));
        DpiHelper.dpiScale = Math.Min(val, val2);
    }

    public static int GetDpiScale()
    {
        return DpiHelper.dpiScale;
    }
}
