using System;
using System.Runtime.InteropServices;

/// <summary>
/// Stand-in for the windowing layer's hidden window: a message-only window whose messages go to a
/// handler before the window's own procedure. Windows only.
/// </summary>
internal sealed class MessageOnlyWindow : IDisposable
{
    private delegate IntPtr WindowProcedure(IntPtr window, uint message, IntPtr wParam, IntPtr lParam);

    private static readonly IntPtr MessageOnlyParent = new IntPtr(-3);

    private const int WindowProcedureIndex = -4;

    private readonly IntPtr handle;

    private readonly IntPtr previousProcedure;

    // Kept in a field so the collector does not free the delegate that Windows calls.
    private readonly WindowProcedure procedure;

    internal MessageOnlyWindow(Func<IntPtr, Handle, IntPtr, IntPtr, IntPtr> handler)
    {
        handle = CreateWindowEx(0, "Message", string.Empty, 0, 0, 0, 0, 0, MessageOnlyParent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        if (handle == IntPtr.Zero)
        {
            throw new InvalidOperationException(new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()).Message);
        }

        procedure = (window, message, wParam, lParam) => handler(window, (Handle)message, wParam, lParam);
        IntPtr pointer = Marshal.GetFunctionPointerForDelegate(procedure);
        previousProcedure = IntPtr.Size == 8
            ? SetWindowLongPtr(handle, WindowProcedureIndex, pointer)
            : SetWindowLong(handle, WindowProcedureIndex, pointer);
    }

    public IntPtr GetHandle()
    {
        return handle;
    }

    /// <summary>
    /// Hands a message on to the window's own procedure.
    /// </summary>
    internal IntPtr CallPrevious(IntPtr window, Handle message, IntPtr wParam, IntPtr lParam)
    {
        return CallWindowProc(previousProcedure, window, (uint)message, wParam, lParam);
    }

    public void Dispose()
    {
        DestroyWindow(handle);
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr parameter);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr SetWindowLongPtr(IntPtr window, int index, IntPtr value);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern IntPtr SetWindowLong(IntPtr window, int index, IntPtr value);

    [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
    private static extern IntPtr CallWindowProc(IntPtr previous, IntPtr window, uint message, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool DestroyWindow(IntPtr window);
}
