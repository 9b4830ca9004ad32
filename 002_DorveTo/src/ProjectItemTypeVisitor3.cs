using DorveTo.Core.Common.Domain.Project;

/// <summary>
/// Maps a visited map item to its project item type. Each Visit overload writes the matching type.
/// </summary>
internal sealed class ProjectItemTypeVisitor3 : ItemVisitor2
{
    #region Private Fields

    private ProjectItemType itemType;

    #endregion Private Fields

    #region Public Methods

    /// <summary>
    /// Returns the default enum value if nothing has been visited yet. After several visits it
    /// reflects only the last one.
    /// </summary>
    public ProjectItemType GetItemType()
    {
	return this.itemType;
    }

    public override void Visit( PointElement item )
    {
	this.SetItemType( ProjectItemType.SurveyPoint );
    }

    public override void Visit( IStyledItem item )
    {
	this.SetItemType( ProjectItemType.SurveyLine );
    }

    public override void Visit( IStrokeStyleProvider item )
    {
	this.SetItemType( ProjectItemType.Boundary );
    }

    public override void Visit( IMarkerStyle item )
    {
	this.SetItemType( ProjectItemType.Surface );
    }

    public override void Visit( ITerrainSource item )
    {
	this.SetItemType( ProjectItemType.TinTerrainModifier );
    }

    public override void Visit( IDocumentModel2 item )
    {
	this.SetItemType( ProjectItemType.OffsetTerrainModifier );
    }

    public override void Visit( IScalableItem item )
    {
	this.SetItemType( ProjectItemType.Dem );
    }

    public override void Visit( IColorLayer item )
    {
	this.SetItemType( ProjectItemType.Orthophoto );
    }

    public override void Visit( AccountEvent item )
    {
	this.SetItemType( ProjectItemType.Measurement );
    }

    public override void Visit( PositionItem item )
    {
	this.SetItemType( ProjectItemType.Position );
    }

    public override void Visit( ICompositeItem item )
    {
	this.SetItemType( ProjectItemType.CutFillMap );
    }

    public override void Visit( IScopedItem item )
    {
	this.SetItemType( ProjectItemType.Stockpile );
    }

    public override void Visit( IPointSymbol item )
    {
	this.SetItemType( ProjectItemType.Multipoint );
    }

    public override void Visit( IStyledLayer item )
    {
	this.SetItemType( ProjectItemType.Profile );
    }

    public override void Visit( AreaResult item )
    {
	this.SetItemType( ProjectItemType.Water );
    }

    #endregion Public Methods

    #region Private Methods

    private void SetItemType( ProjectItemType value )
    {
	this.itemType = value;
    }

    #endregion Private Methods
}
