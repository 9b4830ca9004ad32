/// <summary>
/// Visitor that stores a rectangle for the last node it visited; each visit overwrites it, and
/// GetSelection returns its default value until one runs. For a color layer, a raster source is
/// created from the layer name and the provider's horizontal system, queried with an empty key,
/// then disposed. For a composite item, the rectangle is the bounds of its outline points.
/// </summary>
internal sealed class SelectionEvaluator2 : NodeVisitor
{
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
    private readonly IHorizontalSystemProvider horizontalSystemProvider;
    private Rectangle2 selection;

    public SelectionEvaluator2(ICoordinateSystemFactory2 coordinateSystemFactory, IHorizontalSystemProvider horizontalSystemProvider)
    {
        this.coordinateSystemFactory = coordinateSystemFactory;
        this.horizontalSystemProvider = horizontalSystemProvider;
    }

    public Rectangle2 GetSelection()
    {
        return selection;
    }

    private void SetSelection(Rectangle2 value)
    {
        selection = value;
    }

    public override void Visit(IColorLayer layer)
    {
        using (IRasterSource source = coordinateSystemFactory.CreateCompoundCoordinateSystem(layer.GetName(), horizontalSystemProvider.GetHorizontalSystem()))
        {
            SetSelection(source.GetValue(string.Empty));
        }
    }

    public override void Visit(ICompositeItem item)
    {
        SetSelection(GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(item.GetOutline())));
    }
}
