/// <summary>
/// Native event record carrying event type, context and visibility. It also holds a pointer-sized
/// position, size and owner, and integer left, top, right and bottom edges. Cursor and icon data,
/// active and layered flags, and an opacity complete it.
/// </summary>
internal struct NativeFocusEvent
{
    public NativeEventType EventType;
    public nint Context;
    public bool IsVisible;
    public nint X;
    public nint Y;
    public nint Width;
    public nint Height;
    public nint Owner;
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
    public NativeWindowFlags Cursor;
    public NativeIconInfo Icon;
    public bool IsActive;
    public bool IsLayered;
    public int Opacity;
}
