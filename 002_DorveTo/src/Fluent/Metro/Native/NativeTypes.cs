/*
 * Native interop layouts: ABEdge values 0 to 3 mirror the Win32 ABE_ edge constants, APPBARDATA
 * mirrors the shell app bar structure, and MARGINS mirrors the DWM frame margins.
 */
namespace Fluent.Metro.Native
{
    using System;
    using System.Runtime.InteropServices;

    internal enum ABEdge
    {
        ABE_LEFT = 0,
        ABE_TOP = 1,
        ABE_RIGHT = 2,
        ABE_BOTTOM = 3
    }

    /// <summary>
    /// The field order is the marshalled layout; by Win32 convention, cbSize holds the structure's
    /// byte size before a call.
    /// </summary>
    internal struct APPBARDATA
    {
        public int cbSize;
        public IntPtr hWnd;
        public int uCallbackMessage;
        public int uEdge;
        public RECT rc;
        public bool lParam;
    }

    [ComVisible(true)]
    public struct MARGINS
    {
        public int leftWidth;
        public int rightWidth;
        public int topHeight;
        public int bottomHeight;
    }
}
