/// <summary>
/// Value type holding a short code, a parent and an owner, a width and a height, with a private
/// ushort between the parent and the owner.
/// </summary>
struct LayoutCell {
    internal short Code;
    internal CellParent Parent;
    private ushort Reserved;
    internal CellOwner Owner;
    internal int Width;
    internal int Height;
}
