using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// Maps an item to its project item kind through the visitor overload that matches it; GetItemType
/// returns the kind from the most recent visit.
/// </summary>
internal sealed class ProjectItemTypeVisitor2 : ItemVisitor2
{
    private ProjectItemType _itemType;

    /// <summary>
    /// Before any visit this returns the enum's default value.
    /// </summary>
    public ProjectItemType GetItemType()
    {
        return _itemType;
    }

    private void SetItemType(ProjectItemType itemType)
    {
        _itemType = itemType;
    }

    public override void Visit(PointElement item)
    {
        SetItemType(ProjectItemType.SurveyPoint);
    }

    public override void Visit(IStyledItem item)
    {
        SetItemType(ProjectItemType.SurveyLine);
    }

    public override void Visit(IStrokeStyleProvider item)
    {
        SetItemType(ProjectItemType.Boundary);
    }

    public override void Visit(IMarkerStyle item)
    {
        SetItemType(ProjectItemType.Surface);
    }

    public override void Visit(ITerrainSource item)
    {
        SetItemType(ProjectItemType.TinTerrainModifier);
    }

    public override void Visit(IDocumentModel2 item)
    {
        SetItemType(ProjectItemType.OffsetTerrainModifier);
    }

    public override void Visit(IScalableItem item)
    {
        SetItemType(ProjectItemType.Dem);
    }

    public override void Visit(IColorLayer item)
    {
        SetItemType(ProjectItemType.Orthophoto);
    }

    public override void Visit(AccountEvent item)
    {
        SetItemType(ProjectItemType.Measurement);
    }

    public override void Visit(PositionItem item)
    {
        SetItemType(ProjectItemType.Position);
    }

    public override void Visit(ICompositeItem item)
    {
        SetItemType(ProjectItemType.CutFillMap);
    }

    public override void Visit(IScopedItem item)
    {
        SetItemType(ProjectItemType.Stockpile);
    }

    public override void Visit(IPointSymbol item)
    {
        SetItemType(ProjectItemType.Multipoint);
    }

    public override void Visit(IStyledLayer item)
    {
        SetItemType(ProjectItemType.Profile);
    }

    public override void Visit(AreaResult item)
    {
        SetItemType(ProjectItemType.Water);
    }
}
