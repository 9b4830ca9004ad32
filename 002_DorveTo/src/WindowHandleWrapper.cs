using System;
using System.Windows.Forms;

/// <summary>
/// Wrapper class which implements <see cref="IWin32Window"/> interface.
/// </summary>
internal sealed class WindowHandleWrapper : IWin32Window
{
    /// <summary>
    /// The handle is stored as given; no check is made that it refers to a live window.
    /// </summary>
    private readonly IntPtr hwnd;

    public WindowHandleWrapper(IntPtr hwnd)
    {
        this.hwnd = hwnd;
    }

    public IntPtr Handle
    {
        get { return hwnd; }
    }
}
