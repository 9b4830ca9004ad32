/// <summary>
/// A visitor that records whether the item it last visited counts as dirty. The overloads for
/// PointElement, IStyledItem, IStrokeStyleProvider, IMarkerStyle, AccountEvent, IPointSymbol and
/// AreaResult set the flag. The overloads for ITerrainSource, IDocumentModel2, IScalableItem,
/// IColorLayer, PositionItem, ICompositeItem, IScopedItem and IStyledLayer clear it. Each overload
/// overwrites the single field instead of combining with it, so IsDirty must be read right after
/// the item of interest is visited; visiting a clean item afterwards resets the answer to false.
/// </summary>
internal sealed class DirtyTracker
    : ItemVisitor2
{
    /// <summary>
    /// Starts false and is replaced on every overridden visit, so one tracker reused across several
    /// items reports only the last of them.
    /// </summary>
    private bool isDirty;

    public bool IsDirty()
    {
        return
            isDirty;
    }

    private void SetDirty(
        bool value)
    {
        isDirty = value;
    }

    public override void
        Visit(
            PointElement item)
    {
        SetDirty(
            true);
    }

    public override void
        Visit(
            IStyledItem item)
    {
        SetDirty(
            true);
    }

    public override void
        Visit(
            IStrokeStyleProvider item)
    {
        SetDirty(
            true);
    }

    public override void
        Visit(
            IMarkerStyle item)
    {
        SetDirty(
            true);
    }

    /// <summary>
    /// From here the overloads report clean, while the marker, styling, AccountEvent and AreaResult
    /// overloads report dirty.
    /// </summary>
    public override void
        Visit(
            ITerrainSource item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            IDocumentModel2 item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            IScalableItem item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            IColorLayer item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            AccountEvent item)
    {
        SetDirty(
            true);
    }

    public override void
        Visit(
            PositionItem item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            ICompositeItem item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            IScopedItem item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            IPointSymbol item)
    {
        SetDirty(
            true);
    }

    public override void
        Visit(
            IStyledLayer item)
    {
        SetDirty(
            false);
    }

    public override void
        Visit(
            AreaResult item)
    {
        SetDirty(
            true);
    }
}
