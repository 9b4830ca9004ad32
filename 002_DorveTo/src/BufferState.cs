/// <summary>
/// Value type that pairs a native handle and pointer with a size, a count, a source and a ready
/// flag; unlike BufferDescriptor it has no offset or dirty flag.
/// </summary>
struct BufferState {
    public NativeEventType Source;
    public nint Handle;
    public bool IsReady;
    public nint Pointer;
    public nint Size;
    public int Count;
}
