/// <summary>
/// Pairs an integer index with a native handle.
/// </summary>
struct SlotHandle {
    public int Index;
    public nint Handle;
}
