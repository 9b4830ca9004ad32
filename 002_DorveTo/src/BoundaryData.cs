/// <summary>
/// Wraps a polygon shape together with a fixed selection-locked flag and an ItemList target that
/// the constructor sets through SetState and that can be replaced later. Both interface members
/// read straight from the shape on each call, visibility from IsVisible and the flag from
/// IsSelected, so nothing about the shape is cached.
/// </summary>
internal sealed class BoundaryData : IActiveSelectionView, IFlagProvider2 {
    private readonly IPolygonShape shape;
    private readonly bool selectionLocked;
    private ItemList selectionTarget;

    public BoundaryData(IPolygonShape shape, bool selectionLocked, ItemList selectionTarget) {
        this.shape = shape;
        this.selectionLocked = selectionLocked;
        SetState(selectionTarget);
    }

    public IPolygonShape GetInner() {
        return shape;
    }

    public bool IsSelectionLocked() {
        return selectionLocked;
    }

    bool IActiveSelectionView.IsSelectionVisible() {
        return GetInner().IsVisible;
    }

    public ItemList GetSelectionTarget() {
        return selectionTarget;
    }

    public void SetState(ItemList target) {
        selectionTarget = target;
    }

    bool IFlagProvider2.IsEnabled() {
        return GetInner().IsSelected;
    }
}
