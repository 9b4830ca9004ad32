/*
 * Contract for a window host. It gives access to bounds, location, size, restore geometry, minimum
 * sizes, state flags, menu and status bar, and it supports activation, closing and converting
 * points between coordinate spaces. Events are exposed as paired Subscribe and Unsubscribe methods
 * rather than as C# events. The contract extends IDisposable.
 */
using System;
using System.ComponentModel;
using System.Drawing;

internal interface IWindowHost : IDisposable
{
    /// <summary>
    /// Icon and Title are properties, while most other state uses pairs of Get and Set methods.
    /// </summary>
    Icon Icon { get; set; }
    string Title { get; set; }

    bool IsVisible();
    bool IsActive();
    void SetResizable(bool resizable);
    bool CanClose();
    INativeHandleHolder GetHandleHolder();
    WindowStateKind GetMenu();
    void SetMenu(WindowStateKind state);
    FrameKind GetStatusBar();
    void SetStatusBar(FrameKind frame);
    /// <summary>
    /// Bounds, location and size use System.Drawing types, which hold integer values.
    /// </summary>
    Rectangle GetBounds();
    void SetBounds(Rectangle bounds);
    Point GetLocation();
    void SetLocation(Point location);
    Size GetSize();
    void SetSize(Size size);
    /// <summary>
    /// The minimum width and height are plain ints, and the contract sets no range on them.
    /// </summary>
    int GetMinimumWidth();
    void SetMinimumWidth(int width);
    int GetMinimumHeight();
    void SetMinimumHeight(int height);

    /// <summary>
    /// Width and Height are settable properties that exist beside GetSize and SetSize.
    /// </summary>
    int Width { get; set; }
    int Height { get; set; }

    /// <summary>
    /// Restore geometry has its own Get and Set pairs beside the current bounds and size.
    /// </summary>
    Rectangle GetRestoreBounds();
    void SetRestoreBounds(Rectangle bounds);
    Size GetRestoreSize();
    void SetRestoreSize(Size size);
    Brush2 GetCursor();
    void SetCursor(Brush2 cursor);
    /// <summary>
    /// Maximized and minimized are two separate boolean flags, each with its own setter.
    /// </summary>
    bool IsMaximized();
    void SetMaximized(bool maximized);
    bool IsMinimized();
    void SetMinimized(bool minimized);
    void Activate();
    void Close();
    /// <summary>
    /// ToScreen and ToClient each convert a System.Drawing Point between the two coordinate spaces.
    /// </summary>
    Point ToScreen(Point point);
    Point ToClient(Point point);

    /// <summary>
    /// Each Subscribe method has a matching Unsubscribe that takes the same handler type.
    /// </summary>
    void SubscribeClosing(EventHandler<EventArgs> handler);
    void UnsubscribeClosing(EventHandler<EventArgs> handler);
    void SubscribeClosed(EventHandler<EventArgs> handler);
    void UnsubscribeClosed(EventHandler<EventArgs> handler);
    /// <summary>
    /// FormClosing handlers receive CancelEventArgs, whose Cancel property a handler can set.
    /// </summary>
    void SubscribeFormClosing(EventHandler<CancelEventArgs> handler);
    void UnsubscribeFormClosing(EventHandler<CancelEventArgs> handler);
    void SubscribeActivated(EventHandler<EventArgs> handler);
    void UnsubscribeActivated(EventHandler<EventArgs> handler);
    void SubscribeDeactivated(EventHandler<EventArgs> handler);
    void UnsubscribeDeactivated(EventHandler<EventArgs> handler);
    void SubscribeResized(EventHandler<EventArgs> handler);
    void UnsubscribeResized(EventHandler<EventArgs> handler);
    void SubscribeMoved(EventHandler<EventArgs> handler);
    void UnsubscribeMoved(EventHandler<EventArgs> handler);
    void SubscribeLoaded(EventHandler<EventArgs> handler);
    void UnsubscribeLoaded(EventHandler<EventArgs> handler);
    void SubscribeShown(EventHandler<EventArgs> handler);
    void UnsubscribeShown(EventHandler<EventArgs> handler);
    void SubscribeHidden(EventHandler<EventArgs> handler);
    void UnsubscribeHidden(EventHandler<EventArgs> handler);
    void SubscribeGotFocus(EventHandler<EventArgs> handler);
    void UnsubscribeGotFocus(EventHandler<EventArgs> handler);
    /// <summary>
    /// StateChanged and SelectionChanged both use handlers of KeyStateEventArgs.
    /// </summary>
    void SubscribeStateChanged(EventHandler<KeyStateEventArgs> handler);
    void UnsubscribeStateChanged(EventHandler<KeyStateEventArgs> handler);
    void SubscribeDataChanged(EventHandler<DataChangedEventArgs> handler);
    void UnsubscribeDataChanged(EventHandler<DataChangedEventArgs> handler);
    void SubscribeSelectionChanged(EventHandler<KeyStateEventArgs> handler);
    void UnsubscribeSelectionChanged(EventHandler<KeyStateEventArgs> handler);
    void SubscribeDragEnter(EventHandler<EventArgs> handler);
    void UnsubscribeDragEnter(EventHandler<EventArgs> handler);
    void SubscribeDragLeave(EventHandler<EventArgs> handler);
    void UnsubscribeDragLeave(EventHandler<EventArgs> handler);
    /// <summary>
    /// Key events carry StyledCell data and mouse-down carries BoundedRange, while mouse-up uses
    /// MouseUpEventArgs.
    /// </summary>
    void SubscribeKeyDown(EventHandler<StyledCell> handler);
    void UnsubscribeKeyDown(EventHandler<StyledCell> handler);
    void SubscribeKeyUp(EventHandler<StyledCell> handler);
    void UnsubscribeKeyUp(EventHandler<StyledCell> handler);
    void SubscribeMouseDown(EventHandler<BoundedRange> handler);
    void UnsubscribeMouseDown(EventHandler<BoundedRange> handler);
    void SubscribeMouseUp(EventHandler<MouseUpEventArgs> handler);
    void UnsubscribeMouseUp(EventHandler<MouseUpEventArgs> handler);
    /// <summary>
    /// Context-menu handlers receive StatusEventArgs.
    /// </summary>
    void SubscribeContextMenu(EventHandler<StatusEventArgs> handler);
    void UnsubscribeContextMenu(EventHandler<StatusEventArgs> handler);
}
