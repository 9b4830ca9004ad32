using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

/// <summary>
/// Win32 helpers for the main window: the screen dpi and cursor position, and the "show me"
/// window message, by which another start of the program brings this window to the front.
/// </summary>
internal static class CursorLocator
{
    private const int LogPixelsX = 88;
    private const int LogPixelsY = 90;

    private static readonly int ShowMeMessage = RegisterWindowMessage("DorveTo.ShowMe");
    private static readonly Dictionary<PresentationSource, Action> Handlers = new Dictionary<PresentationSource, Action>();

    /// <summary>The screen's horizontal and vertical dots per inch.</summary>
    public static Tuple<double, double> GetDpi()
    {
        IntPtr screen = GetDC(IntPtr.Zero);
        try
        {
            return Tuple.Create((double)GetDeviceCaps(screen, LogPixelsX), (double)GetDeviceCaps(screen, LogPixelsY));
        }
        finally
        {
            ReleaseDC(IntPtr.Zero, screen);
        }
    }

    /// <summary>The cursor's position in screen pixels.</summary>
    public static Point GetCursorPosition()
    {
        GetCursorPos(out NativePoint point);
        return new Point(point.X, point.Y);
    }

    /// <summary>Runs the handler when the window of this source is asked to show itself.</summary>
    public static void AddHandler(PresentationSource source, Action handler) => Handlers[source] = handler;

    /// <summary>Starts listening for the show-me message on the window of this source.</summary>
    public static void Attach(PresentationSource source) => ((HwndSource)source).AddHook(WndProc);

    /// <summary>Asks every top-level window of the program to show itself.</summary>
    public static void BroadcastShowMe() => PostMessage(new IntPtr(0xffff), ShowMeMessage, IntPtr.Zero, IntPtr.Zero);

    private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == ShowMeMessage)
        {
            foreach (var pair in Handlers)
            {
                if (((HwndSource)pair.Key).Handle == hwnd)
                {
                    pair.Value();
                    handled = true;
                }
            }
        }

        return IntPtr.Zero;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct NativePoint
    {
        public int X;
        public int Y;
    }

    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out NativePoint point);

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr window);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr window, IntPtr dc);

    [DllImport("gdi32.dll")]
    private static extern int GetDeviceCaps(IntPtr dc, int index);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int RegisterWindowMessage(string name);

    [DllImport("user32.dll")]
    private static extern bool PostMessage(IntPtr window, int message, IntPtr wParam, IntPtr lParam);
}
