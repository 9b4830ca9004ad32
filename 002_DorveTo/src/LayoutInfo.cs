/// <summary>
/// Groups a document context, a width and height, a native handle and an origin slot.
/// </summary>
struct LayoutInfo {
    public DocumentHandle Context;
    public int Width;
    public int Height;
    public nint Handle;
    public SlotHandle Origin;
}
