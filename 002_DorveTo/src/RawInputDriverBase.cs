using System;

/// <summary>
/// Stand-in for the windowing layer's input-driver base: owns a message-only window, passes its
/// messages to HandleMessage, and hands out the keyboard, mouse and HID drivers. Windows only.
/// </summary>
internal abstract class RawInputDriverBase : IDisposable
{
    private readonly MessageOnlyWindow window;

    protected bool apdm;

    protected RawInputDriverBase()
    {
        window = new MessageOnlyWindow(HandleMessage);
        __nc069ab6fedc908c54af5f378();
    }

    protected MessageOnlyWindow apdp()
    {
        return window;
    }

    /// <summary>
    /// Called once the window exists, to create the drivers.
    /// </summary>
    protected abstract void __nc069ab6fedc908c54af5f378();

    protected virtual IntPtr HandleMessage(IntPtr window, Handle message, IntPtr wParam, IntPtr lParam)
    {
        return this.window.CallPrevious(window, message, wParam, lParam);
    }

    public abstract IReader GetKeyboard();

    public abstract IPointSource GetMouse();

    public abstract IIndexedLookup GetHid();

    protected virtual void DisposeNotifications(bool disposing)
    {
        if (!apdm)
        {
            apdt(disposing);
        }
    }

    /// <summary>
    /// The base cleanup: destroys the window.
    /// </summary>
    protected void apdt(bool disposing)
    {
        window.Dispose();
    }

    public void Dispose()
    {
        DisposeNotifications(true);
        apdm = true;
        GC.SuppressFinalize(this);
    }
}
