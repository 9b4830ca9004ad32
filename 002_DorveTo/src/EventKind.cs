/// <summary>
/// The window event in a native session record: one byte, numbered as the native windowing
/// library numbers its window events.
/// </summary>
internal enum EventKind : byte
{
    Shown = 1,
    Hidden = 2,
    Moved = 4,
    Resized = 5,
    SizeChanged = 6,
    Minimized = 7,
    Maximized = 8,
    Restored = 9,
    Enter = 10,
    Leave = 11,
    FocusGained = 12,
    FocusLost = 13,
    Close = 14
}
