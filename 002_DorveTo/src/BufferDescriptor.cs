/// <summary>
/// Plain value type that groups a source event type, a native handle and pointer, a size and
/// offset, open and dirty flags, and a count.
/// </summary>
struct BufferDescriptor {
    public NativeEventType Source;
    public nint Handle;
    public bool IsOpen;
    public nint Pointer;
    public nint Size;
    public nint Offset;
    public bool IsDirty;
    public int Count;
}
