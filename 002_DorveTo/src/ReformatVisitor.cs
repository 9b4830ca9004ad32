using System.Collections.Generic;
using System.Linq;

internal class ReformatVisitor : ItemVisitor2
{
    private readonly DrawingLayer layer;
    private readonly IObjectSource source;
    private readonly IReadOnlyCollection<IFlagProvider2> selection;
    private readonly bool force;

    public ReformatVisitor(DrawingLayer layer, IObjectSource source, IReadOnlyCollection<IFlagProvider2> selection, bool force)
    {
        this.layer = layer;
        this.source = source;
        this.selection = selection;
        this.force = force;
    }

    /// <summary>
    /// Each typed Visit casts to a concrete class and throws InvalidCastException for other
    /// implementations.
    /// </summary>
    public override void Visit(PointElement element)
    {
        PointSymbolItem item = (PointSymbolItem)element;
        Apply(layer, item.GetContext(), force);
    }

    public override void Visit(IStyledItem element)
    {
        PolylineProperties properties = (PolylineProperties)element;
        Apply(layer, properties.GetOwner(), force);
    }

    public override void Visit(IStrokeStyleProvider element)
    {
        StyledProjectItem item = (StyledProjectItem)element;
        Apply(layer, item.GetOwner(), force);
    }

    public override void Visit(IMarkerStyle element)
    {
        TinSurfaceStyle style = (TinSurfaceStyle)element;
        // Holds the payload lock across both passes, so other code locking the same object waits
        // until every TIN and contour feature is reformatted.
        lock (source.GetPayload())
        {
            foreach (IActiveSelectionView feature in style.GetTinFeatures())
            {
                Apply(layer, feature, force);
            }
            foreach (IActiveSelectionView feature in style.GetContourFeatures())
            {
                Apply(layer, feature, force);
            }
        }
    }

    /// <summary>
    /// These element kinds need no reformatting by this visitor.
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
        // A null selection means every entry of the border. An empty selection reformats nothing.
        IReadOnlyCollection<IFlagProvider2> items = selection
            ?? border.GetMultipoints().Values.Select(entry => entry.GetPrimaryValue()).ToList();
        foreach (IFlagProvider2 item in items)
        {
            // Items that are not IPlottedItem are skipped rather than rejected.
            IPlottedItem plotted = item as IPlottedItem;
            if (plotted != null)
            {
                Apply(layer, plotted, force);
            }
        }
    }

    public override void Visit(IStyledLayer element)
    {
    }

    public override void Visit(AreaResult element)
    {
    }

    /// <summary>
    /// The one layer call each drawn part gets; StyleUpdateVisitor shows or hides instead.
    /// </summary>
    protected virtual void Apply(DrawingLayer layer, IPlottedItem item, bool value) => layer.SetLocked(item, value);

    protected virtual void Apply(DrawingLayer layer, IActiveSelectionView item, bool value) => layer.SetLocked(item, value);
}
