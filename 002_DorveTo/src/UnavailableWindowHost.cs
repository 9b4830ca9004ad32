using System;
using System.ComponentModel;
using System.Drawing;

/// <summary>
/// The members of the stand-in native windows (NativeWindowHost for the Windows backend, Session for
/// the macOS backend). Their constructors throw PlatformNotSupportedException, so none of these
/// members is ever reached.
/// </summary>
internal abstract class UnavailableWindowHost : IWindowHost
{
    private const string NotAvailable = "Native windows are not part of this build.";

    public Icon Icon
    {
        get => throw new PlatformNotSupportedException(NotAvailable);
        set => throw new PlatformNotSupportedException(NotAvailable);
    }

    public string Title
    {
        get => throw new PlatformNotSupportedException(NotAvailable);
        set => throw new PlatformNotSupportedException(NotAvailable);
    }

    public bool IsVisible()
        => throw new PlatformNotSupportedException(NotAvailable);

    public bool IsActive()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetResizable(bool resizable)
        => throw new PlatformNotSupportedException(NotAvailable);

    public bool CanClose()
        => throw new PlatformNotSupportedException(NotAvailable);

    public INativeHandleHolder GetHandleHolder()
        => throw new PlatformNotSupportedException(NotAvailable);

    public WindowStateKind GetMenu()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetMenu(WindowStateKind state)
        => throw new PlatformNotSupportedException(NotAvailable);

    public FrameKind GetStatusBar()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetStatusBar(FrameKind frame)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Rectangle GetBounds()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetBounds(Rectangle bounds)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Point GetLocation()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetLocation(Point location)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Size GetSize()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetSize(Size size)
        => throw new PlatformNotSupportedException(NotAvailable);

    public int GetMinimumWidth()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetMinimumWidth(int width)
        => throw new PlatformNotSupportedException(NotAvailable);

    public int GetMinimumHeight()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetMinimumHeight(int height)
        => throw new PlatformNotSupportedException(NotAvailable);

    public int Width
    {
        get => throw new PlatformNotSupportedException(NotAvailable);
        set => throw new PlatformNotSupportedException(NotAvailable);
    }

    public int Height
    {
        get => throw new PlatformNotSupportedException(NotAvailable);
        set => throw new PlatformNotSupportedException(NotAvailable);
    }

    public Rectangle GetRestoreBounds()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetRestoreBounds(Rectangle bounds)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Size GetRestoreSize()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetRestoreSize(Size size)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Brush2 GetCursor()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetCursor(Brush2 cursor)
        => throw new PlatformNotSupportedException(NotAvailable);

    public bool IsMaximized()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetMaximized(bool maximized)
        => throw new PlatformNotSupportedException(NotAvailable);

    public bool IsMinimized()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SetMinimized(bool minimized)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void Activate()
        => throw new PlatformNotSupportedException(NotAvailable);

    public void Close()
        => throw new PlatformNotSupportedException(NotAvailable);

    public Point ToScreen(Point point)
        => throw new PlatformNotSupportedException(NotAvailable);

    public Point ToClient(Point point)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeClosing(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeClosing(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeClosed(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeClosed(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeFormClosing(EventHandler<CancelEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeFormClosing(EventHandler<CancelEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeActivated(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeActivated(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeDeactivated(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeDeactivated(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeResized(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeResized(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeMoved(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeMoved(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeLoaded(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeLoaded(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeShown(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeShown(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeHidden(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeHidden(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeGotFocus(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeGotFocus(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeStateChanged(EventHandler<KeyStateEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeStateChanged(EventHandler<KeyStateEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeDataChanged(EventHandler<DataChangedEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeDataChanged(EventHandler<DataChangedEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeSelectionChanged(EventHandler<KeyStateEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeSelectionChanged(EventHandler<KeyStateEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeDragEnter(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeDragEnter(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeDragLeave(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeDragLeave(EventHandler<EventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeKeyDown(EventHandler<StyledCell> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeKeyDown(EventHandler<StyledCell> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeKeyUp(EventHandler<StyledCell> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeKeyUp(EventHandler<StyledCell> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeMouseDown(EventHandler<BoundedRange> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeMouseDown(EventHandler<BoundedRange> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeMouseUp(EventHandler<MouseUpEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeMouseUp(EventHandler<MouseUpEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void SubscribeContextMenu(EventHandler<StatusEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void UnsubscribeContextMenu(EventHandler<StatusEventArgs> handler)
        => throw new PlatformNotSupportedException(NotAvailable);

    public void Dispose()
    {
    }
}
