/// <summary>
/// The kinds of mouse event (macOS CGEventType values) that the HID input manager's event tap
/// receives.
/// </summary>
internal enum RunLoopEventKind
{
    LeftMouseDown = 1,
    LeftMouseUp = 2,
    RightMouseDown = 3,
    RightMouseUp = 4,
    MouseMoved = 5,
    LeftMouseDragged = 6,
    RightMouseDragged = 7,
    ScrollWheel = 22,
    OtherMouseDown = 25,
    OtherMouseUp = 26,
    OtherMouseDragged = 27
}
