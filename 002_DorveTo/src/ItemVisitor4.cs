/// <summary>
/// Implements the graphics-layer visit overloads by casting each item to one concrete wrapper type
/// and passing the wrapped inner object on to the IVisitor. The casts are explicit, so an item of
/// any other concrete type throws InvalidCastException. After visiting, three kinds of wrapper are
/// also removed from the geometry editor when a flag says so: a plotted item whose source is
/// cached, a selection that is locked, and a style that is highlighted. The IFlagProvider2 overload
/// picks a handler by runtime type in a fixed order (plotted, selection, circle, child, style). The
/// first match wins, and an item matching none of these is ignored.
/// </summary>
internal sealed class ItemVisitor4 : GraphicsLayer
{
    private readonly IVisitor visitor;
    private readonly IGeometryEditor editor;

    public ItemVisitor4(IVisitor visitor, IGeometryEditor editor)
    {
        this.visitor = visitor;
        this.editor = editor;
    }

    void GraphicsLayer.Visit(IFlagProvider2 item)
    {
        if (item is IPlottedItem plotted)
        {
            VisitPlotted(plotted);
            return;
        }

        if (item is IActiveSelectionView selection)
        {
            VisitSelection(selection);
            return;
        }

        if (item is CircleShape circle)
        {
            VisitCircle(circle);
            return;
        }

        if (item is ChildItem child)
        {
            VisitChild(child);
            return;
        }

        if (item is ILayerStyle style)
        {
            VisitStyle(style);
        }
    }

    void GraphicsLayer.Visit(IPlottedItem item)
    {
        VisitPlotted(item);
    }

    void GraphicsLayer.Visit(IActiveSelectionView item)
    {
        VisitSelection(item);
    }

    void GraphicsLayer.Visit(IVisibleElement item)
    {
        VisitVisibleElement(item);
    }

    void GraphicsLayer.Visit(CircleShape item)
    {
        VisitCircle(item);
    }

    void GraphicsLayer.Visit(ChildItem item)
    {
        VisitChild(item);
    }

    void GraphicsLayer.Visit(ILayerStyle item)
    {
        VisitStyle(item);
    }

    void GraphicsLayer.Visit(IVisibleColorItem item)
    {
        ItemWrapper wrapper = (ItemWrapper)item;
        visitor.Visit(wrapper.GetItem());
    }

    private void VisitPlotted(IPlottedItem item)
    {
        SourceWrapper wrapper = (SourceWrapper)item;
        visitor.Visit(wrapper.GetSource());
        if (wrapper.GetIsCached())
        {
            editor.Remove(wrapper);
        }
    }

    private void VisitSelection(IActiveSelectionView item)
    {
        BoundaryData boundary = (BoundaryData)item;
        visitor.Visit(boundary.GetInner());
        if (item.IsSelectionLocked())
        {
            editor.Remove(boundary);
        }
    }

    private void VisitVisibleElement(IVisibleElement item)
    {
        VisibilityAdapter adapter = (VisibilityAdapter)item;
        visitor.Visit(adapter.GetContext());
    }

    private void VisitCircle(CircleShape item)
    {
        ScopeProvider provider = (ScopeProvider)(object)item;
        visitor.Visit(provider.GetInner());
    }

    private void VisitChild(ChildItem item)
    {
        TextBoxWrapper wrapper = (TextBoxWrapper)(object)item;
        visitor.Visit(wrapper.GetTextSource());
    }

    private void VisitStyle(ILayerStyle item)
    {
        AreaDrawable drawable = (AreaDrawable)item;
        visitor.Visit(drawable.GetDrawable());
        if (item.IsHighlighted())
        {
            editor.Remove(drawable);
        }
    }
}
