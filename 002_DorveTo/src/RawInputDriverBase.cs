using System;

/// <summary>
/// Stand-in for the windowing layer's input-driver base: owns a message-only window, passes its
/// messages to HandleMessage, and hands out the keyboard, mouse and HID drivers. Windows only.
/// </summary>
internal abstract class RawInputDriverBase : IDisposable
{
    private readonly MessageOnlyWindow window;

    protected bool disposed;

    protected RawInputDriverBase()
    {
        window = new MessageOnlyWindow(HandleMessage);
        CreateDrivers();
    }

    protected MessageOnlyWindow GetWindow()
    {
        return window;
    }

    /// <summary>
    /// Called once the window exists, to create the drivers.
    /// </summary>
    protected abstract void CreateDrivers();

    protected virtual IntPtr HandleMessage(IntPtr window, Handle message, IntPtr wParam, IntPtr lParam)
    {
        return this.window.CallPrevious(window, message, wParam, lParam);
    }

    public abstract IReader GetKeyboard();

    public abstract IPointSource GetMouse();

    public abstract IIndexedLookup GetHid();

    protected virtual void DisposeNotifications(bool disposing)
    {
        if (!disposed)
        {
            DisposeWindow(disposing);
        }
    }

    /// <summary>
    /// The base cleanup: destroys the window.
    /// </summary>
    protected void DisposeWindow(bool disposing)
    {
        window.Dispose();
    }

    public void Dispose()
    {
        DisposeNotifications(true);
        disposed = true;
        GC.SuppressFinalize(this);
    }
}
