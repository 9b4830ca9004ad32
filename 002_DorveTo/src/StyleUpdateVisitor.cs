using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Shows or hides the drawn parts of an item on the drawing layer, the parts ReformatVisitor
/// reaches; the change applier's add step.
/// </summary>
internal sealed class StyleUpdateVisitor : ItemVisitor2
{
    private readonly DrawingLayer layer;
    private readonly IObjectSource source;
    private readonly IReadOnlyCollection<IFlagProvider2> selection;
    private readonly bool visible;

    public StyleUpdateVisitor(DrawingLayer layer, IObjectSource source, IReadOnlyCollection<IFlagProvider2> selection, bool visible)
    {
        this.layer = layer;
        this.source = source;
        this.selection = selection;
        this.visible = visible;
    }

    /// <summary>
    /// Each typed Visit casts to a concrete class and throws InvalidCastException for other
    /// implementations.
    /// </summary>
    public override void Visit(PointElement element)
    {
        PointSymbolItem item = (PointSymbolItem)element;
        layer.SetVisible(item.GetContext(), visible);
    }

    public override void Visit(IStyledItem element)
    {
        PolylineProperties properties = (PolylineProperties)element;
        layer.SetVisible(properties.GetOwner(), visible);
    }

    public override void Visit(IStrokeStyleProvider element)
    {
        StyledProjectItem item = (StyledProjectItem)element;
        layer.SetVisible(item.GetOwner(), visible);
    }

    public override void Visit(IMarkerStyle element)
    {
        TinSurfaceStyle style = (TinSurfaceStyle)element;
        // Holds the payload lock across both passes, so other code locking the same object waits
        // until every TIN and contour feature is shown or hidden.
        lock (source.GetPayload())
        {
            foreach (IActiveSelectionView feature in style.GetTinFeatures())
            {
                layer.SetVisible(feature, visible);
            }
            foreach (IActiveSelectionView feature in style.GetContourFeatures())
            {
                layer.SetVisible(feature, visible);
            }
        }
    }

    /// <summary>
    /// These element kinds have no drawn part for this visitor.
    /// </summary>
    public override void Visit(ITerrainSource element)
    {
    }

    public override void Visit(IDocumentModel2 element)
    {
    }

    public override void Visit(IScalableItem element)
    {
    }

    public override void Visit(IColorLayer element)
    {
    }

    public override void Visit(AccountEvent element)
    {
    }

    public override void Visit(PositionItem element)
    {
    }

    public override void Visit(ICompositeItem element)
    {
    }

    public override void Visit(IScopedItem element)
    {
    }

    public override void Visit(IPointSymbol element)
    {
        BorderElement border = (BorderElement)element;
        // A null selection means every entry of the border. An empty selection changes nothing.
        IReadOnlyCollection<IFlagProvider2> items = selection
            ?? border.GetMultipoints().Values.Select(entry => entry.GetPrimaryValue()).ToList();
        foreach (IFlagProvider2 item in items)
        {
            // Items that are not IPlottedItem are skipped rather than rejected.
            IPlottedItem plotted = item as IPlottedItem;
            if (plotted != null)
            {
                layer.SetVisible(plotted, visible);
            }
        }
    }

    public override void Visit(IStyledLayer element)
    {
    }

    public override void Visit(AreaResult element)
    {
    }
}
