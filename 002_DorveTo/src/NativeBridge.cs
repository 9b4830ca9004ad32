using System;
using System.Runtime.InteropServices;

/// <summary>
/// The macOS Quartz event calls that the HID input manager's mouse event tap and cursor moves use.
/// </summary>
internal static class NativeBridge
{
    private const string Library = "/System/Library/Frameworks/ApplicationServices.framework/Versions/Current/ApplicationServices";

    /// <summary>
    /// Called by the event tap for each event; returns the event to pass on.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate IntPtr RunLoopCallback(IntPtr proxy, RunLoopEventKind type, IntPtr cgEvent, IntPtr info);

    /// <summary>
    /// Creates an event tap (CGEventTapCreate); IntPtr.Zero when it can't be had.
    /// </summary>
    [DllImport(Library, EntryPoint = "CGEventTapCreate")]
    public static extern IntPtr EventTapCreate(AllocatorRef location, CreateOptions placement, SchedulingPriority options, RunLoopContextId eventsOfInterest, RunLoopCallback callback, IntPtr userInfo);

    [DllImport(Library, EntryPoint = "CGEventGetDoubleValueField")]
    public static extern double EventGetDoubleValueField(IntPtr cgEvent, AxisCode field);

    [DllImport(Library, EntryPoint = "CGEventGetIntegerValueField")]
    public static extern int EventGetIntegerValueField(IntPtr cgEvent, AxisCode field);

    [DllImport(Library, EntryPoint = "CGEventGetLocation")]
    public static extern GridPoint EventGetLocation(IntPtr cgEvent);

    [DllImport(Library, EntryPoint = "CGSetLocalEventsSuppressionInterval")]
    public static extern int SetLocalEventsSuppressionInterval(double seconds);

    [DllImport(Library, EntryPoint = "CGDisplayMoveCursorToPoint")]
    public static extern int DisplayMoveCursorToPoint(IntPtr display, GridPoint point);
}
