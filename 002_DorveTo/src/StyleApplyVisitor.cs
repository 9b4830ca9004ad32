using System.Collections.Generic;

/// <summary>
/// Extracts points: each vertex of a visited boundary, survey line, surface or multipoint becomes
/// a point item in the default point style, named and numbered after its source, on the layer and
/// terrain state given once for the whole run. Other items give no points.
/// </summary>
internal sealed class StyleApplyVisitor : ItemVisitor2
{
    private readonly IItemFactory itemFactory;
    private readonly DefaultStyles defaultStyles;
    private readonly int layerIndex;
    private readonly int terrainState;

    public StyleApplyVisitor(IItemFactory itemFactory, DefaultStyles defaultStyles, int layerIndex, int terrainState)
    {
        this.itemFactory = itemFactory;
        this.defaultStyles = defaultStyles;
        this.layerIndex = layerIndex;
        this.terrainState = terrainState;
    }

    public override void Visit(IStrokeStyleProvider provider)
    {
        CreatePoints(provider, provider.GetStrokeStyle());
    }

    public override void Visit(IStyledItem item)
    {
        CreatePoints(item, item.GetStyle());
    }

    public override void Visit(IMarkerStyle style)
    {
        CreatePoints(style, style.Tin.GetPoints());
    }

    public override void Visit(IPointSymbol symbol)
    {
        CreatePoints(symbol, symbol.GetLayers());
    }

    public override void Visit(PointElement element)
    {
    }

    public override void Visit(ITerrainSource source)
    {
    }

    public override void Visit(IDocumentModel2 model)
    {
    }

    public override void Visit(IScalableItem item)
    {
    }

    public override void Visit(IColorLayer layer)
    {
    }

    public override void Visit(AccountEvent accountEvent)
    {
    }

    public override void Visit(PositionItem item)
    {
    }

    public override void Visit(ICompositeItem item)
    {
    }

    public override void Visit(IScopedItem item)
    {
    }

    public override void Visit(IStyledLayer layer)
    {
    }

    public override void Visit(AreaResult result)
    {
    }

    private void CreatePoints(IPropertyProvider source, IEnumerable<Vector32> vertices)
    {
        foreach (Vector32 vertex in vertices)
        {
            itemFactory.CreatePointStyle(source.GetName(), source.GetOrder(), layerIndex, terrainState, true, vertex,
                defaultStyles.PointSymbolShape, defaultStyles.PointSymbolSize, defaultStyles.PointSymbolColor,
                false, false, false, null, null);
        }
    }
}
