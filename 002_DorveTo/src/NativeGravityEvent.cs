/// <summary>
/// Smaller native event record with type, context, visibility, pointer-sized position and size,
/// integer left and top, and an active flag.
/// </summary>
internal struct NativeGravityEvent
{
    public NativeEventType EventType;
    public nint Context;
    public bool IsVisible;
    public nint X;
    public nint Y;
    public nint Width;
    public nint Height;
    public int Left;
    public int Top;
    public bool IsActive;
}
