using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Project;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Makes the project items that the drawing tools, the point grid and the point import create:
/// on the current layer and terrain state, visible, in the project's default style. Drawn items
/// take their kind's name and number from the naming rules; the annotations start off.
/// </summary>
internal sealed class DrawingItemFactory : IConverterFactory, IEntityFactory, IShapeFactory
{
    private readonly IItemFactory itemFactory;
    private readonly DefaultStyles defaultStyles;
    private readonly IProjectItemNamer itemNamer;
    private readonly IListSelection listSelection;
    private readonly IEventStreamProvider eventStreamProvider;

    public DrawingItemFactory(IItemFactory itemFactory, DefaultStyles defaultStyles, IProjectItemNamer itemNamer,
        IListSelection listSelection, IEventStreamProvider eventStreamProvider)
    {
        this.itemFactory = itemFactory;
        this.defaultStyles = defaultStyles;
        this.itemNamer = itemNamer;
        this.listSelection = listSelection;
        this.eventStreamProvider = eventStreamProvider;
    }

    /// <summary>
    /// The surface's edges and contours show as the defaults say, with the default contour interval.
    /// </summary>
    IMarkerStyle IConverterFactory.CreateFromFpv(Surface2 surface)
    {
        return itemFactory.CreateTextStyle(itemNamer.GetTypeName(ProjectItemType.Surface), itemNamer.GetTypeOrder(ProjectItemType.Surface),
            listSelection.GetSelectedCount(), eventStreamProvider.GetIndex(), true, surface, defaultStyles.TinLineColor,
            defaultStyles.TinLineThickness, defaultStyles.ShowSurfaceTin, defaultStyles.ShowSurfaceContours,
            defaultStyles.ContourLineColor, defaultStyles.ContourInterval, false, null, null);
    }

    IStyledItem IConverterFactory.CreateFromHpu(ItemList polyline)
    {
        return itemFactory.CreateLineStyle(itemNamer.GetTypeName(ProjectItemType.SurveyLine), itemNamer.GetTypeOrder(ProjectItemType.SurveyLine),
            listSelection.GetSelectedCount(), eventStreamProvider.GetIndex(), true, polyline, defaultStyles.PolyLineThickness,
            defaultStyles.PolyLineColor, false, null, null);
    }

    IStrokeStyleProvider IConverterFactory.CreateFromMde(ItemSequence polygon)
    {
        return itemFactory.CreateExtendedLineStyle(itemNamer.GetTypeName(ProjectItemType.Boundary), itemNamer.GetTypeOrder(ProjectItemType.Boundary),
            listSelection.GetSelectedCount(), eventStreamProvider.GetIndex(), true, polygon, defaultStyles.PolyLineThickness,
            defaultStyles.PolyLineColor, false, false, null, null);
    }

    PointElement IConverterFactory.CreatePoint(Vector32 point)
    {
        return CreatePoint(point, itemNamer.GetTypeName(ProjectItemType.SurveyPoint), itemNamer.GetTypeOrder(ProjectItemType.SurveyPoint),
            listSelection.GetSelectedCount(), defaultStyles.PointSymbolColor);
    }

    /// <summary>
    /// As its callers pass them: the name, the item's number, then the layer.
    /// </summary>
    PointElement IEntityFactory.CreatePoint(Vector32 position, string name, int? number, int layer)
    {
        return CreatePoint(position, name, number, layer, defaultStyles.PointSymbolColor);
    }

    IPointSymbol IEntityFactory.CreateCollection(IReadOnlyCollection<Vector32> positions, string name, int? number, int layer)
    {
        return itemFactory.CreatePointSet(name, number, layer, eventStreamProvider.GetIndex(), true, defaultStyles.PointSymbolShape,
            defaultStyles.PointSymbolSize, defaultStyles.PointSymbolColor, false, false, false, positions, null, null);
    }

    /// <summary>
    /// A point of the given layer, name and number; without a colour it takes the default one.
    /// </summary>
    PointElement IShapeFactory.CreatePoint(Vector32 position, int layer, string name, int? number, Color? color)
    {
        return CreatePoint(position, name, number, layer, color ?? defaultStyles.PointSymbolColor);
    }

    private PointElement CreatePoint(Vector32 position, string name, int? number, int layer, Color color)
    {
        return itemFactory.CreatePointStyle(name, number, layer, eventStreamProvider.GetIndex(), true, position,
            defaultStyles.PointSymbolShape, defaultStyles.PointSymbolSize, color, false, false, false, null, null);
    }
}
