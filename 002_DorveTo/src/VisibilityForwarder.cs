/*
 * Implements each IItemVisibility overload the same way. It casts the item to one concrete type,
 * takes the owner, context, features or parts that item points to, and passes them with the flag
 * to the EdgeColorizer's boundary, marker, item or frame setter. When an item is of another type,
 * the direct casts throw InvalidCastException.
 */
using System;

internal sealed class VisibilityForwarder : IItemVisibility
{
    private readonly EdgeColorizer colorizer;

    public VisibilityForwarder(EdgeColorizer colorizer)
    {
        this.colorizer = colorizer;
    }

    void IItemVisibility.ApplyVisibility(IStrokeStyleProvider item, bool visible)
    {
        // The owner of the project item is the thing whose boundary is toggled.
        StyledProjectItem projectItem = (StyledProjectItem)item;
        colorizer.SetBoundaryVisible(projectItem.GetOwner(), visible);
    }

    void IItemVisibility.ApplyVisibility(IStyledItem item, bool visible)
    {
        PolylineProperties polyline = (PolylineProperties)item;
        colorizer.SetBoundaryVisible(polyline.GetOwner(), visible);
    }

    void IItemVisibility.ApplyVisibility(PointElement item, bool visible)
    {
        PointSymbolItem symbolItem = (PointSymbolItem)item;
        colorizer.SetMarkerVisible(symbolItem.GetContext(), visible);
    }

    void IItemVisibility.ApplyVisibility(IPointSymbol symbol, IFlagProvider2 provider, bool visible)
    {
        // This overload checks the provider's type first and throws InvalidOperationException when
        // it isn't an IPlottedItem.
        IPlottedItem plotted = provider as IPlottedItem;
        if (plotted == null)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973093446));
        }

        colorizer.SetMarkerVisible(plotted, visible);
    }

    void IItemVisibility.ApplyVisibility(IMarkerStyle item, bool visible)
    {
        TinSurfaceStyle surfaceStyle = (TinSurfaceStyle)item;
        surfaceStyle.SetVisible(!visible);
        // Contour features and then TIN features have their boundaries set with the flag as
        // passed.
        foreach (IActiveSelectionView contour in surfaceStyle.GetContourFeatures())
        {
            colorizer.SetBoundaryVisible(contour, visible);
        }

        foreach (IActiveSelectionView tin in surfaceStyle.GetTinFeatures())
        {
            colorizer.SetBoundaryVisible(tin, visible);
        }
    }

    void IItemVisibility.ApplyVisibility(IScopedItem item, bool visible)
    {
        LayerNode node = (LayerNode)item;
        // The highlight is optional. When it is absent, only the parts below are updated.
        if (node.GetHighlight() != null)
        {
            colorizer.SetItemVisible(node.GetHighlight(), visible);
        }

        foreach (IVisibleElement element in node.GetParts())
        {
            colorizer.SetFramesVisible(element, visible);
        }
    }

    void IItemVisibility.ApplyVisibility(IStyledLayer item, bool visible)
    {
        // Only the callout's store has its frames toggled.
        Callout callout = (Callout)item;
        colorizer.SetFramesVisible(callout.GetStore(), visible);
    }
}
