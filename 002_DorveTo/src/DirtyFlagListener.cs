/// <summary>
/// Each Visit overwrites the flag and does not accumulate it, so IsDirty reflects only the last
/// item visited.
/// </summary>
internal sealed class DirtyFlagListener : ItemVisitor2
{
    /// <summary>
    /// Stays false until the first Visit call.
    /// </summary>
    private bool dirty;

    public bool IsDirty() =>
        this.dirty;

    private void SetDirty(bool a) =>
        this.dirty = a;

    /// <summary>
    /// Item kinds handled with true mark the state dirty; all other kinds reset it to clean.
    /// </summary>
    public override void Visit(PointElement a) =>
        this.SetDirty(true);

    public override void Visit(IStyledItem a) =>
        this.SetDirty(true);

    public override void Visit(IStrokeStyleProvider a) =>
        this.SetDirty(true);

    public override void Visit(IMarkerStyle a) =>
        this.SetDirty(true);

    public override void Visit(ITerrainSource a) =>
        this.SetDirty(false);

    public override void Visit(IDocumentModel2 a) =>
        this.SetDirty(false);

    public override void Visit(IScalableItem a) =>
        this.SetDirty(false);

    public override void Visit(IColorLayer a) =>
        this.SetDirty(false);

    public override void Visit(AccountEvent a) =>
        this.SetDirty(false);

    public override void Visit(PositionItem a) =>
        this.SetDirty(false);

    public override void Visit(ICompositeItem a) =>
        this.SetDirty(true);

    public override void Visit(IScopedItem a) =>
        this.SetDirty(true);

    public override void Visit(IPointSymbol a) =>
        this.SetDirty(true);

    public override void Visit(IStyledLayer a) =>
        this.SetDirty(false);

    public override void Visit(AreaResult a) =>
        this.SetDirty(false);
}
