/// <summary>
/// Event record that ErrorEventCallback receives by reference, holding type, window, source,
/// target, alpha, brush key and flags.
/// </summary>
internal struct NativeErrorEvent
{
    public NativeEventType EventType;
    public nint Window;
    public nint Source;
    public nint Target;
    public byte Alpha;
    public NativeResourceKey Brush;
    public byte Flags;
}
