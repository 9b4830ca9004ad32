/*
 * Sets up a polyline editor to select items by dragging an area: snapping is off, no project item
 * type is set, and the colours and input mode are fixed. IsPathValid turns the dragged points into
 * a polygon and asks the data provider for the selectable members inside it. It then adds those
 * members to, or removes them from, the item collection resolved once in the constructor.
 */
using System.Collections.Generic;

using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class PointLayer : PolylineEditor
{
    // Services
    private readonly IDataProvider dataProvider;

    // View Model
    private IItemCollection3 itemCollection;

    public PointLayer(
        IServiceLocator serviceLocator,
        DrawingStyle drawingStyle,
        IDrawingFactory drawingFactory,
        IObjectSource objectSource,
        GraphicsLayer graphicsLayer,
        IDataProvider dataProvider,
        IPagedSource pagedSource)
        : base(serviceLocator, drawingStyle, drawingFactory, objectSource, graphicsLayer, pagedSource, true, false, false)
    {
        this.dataProvider = dataProvider;
        itemCollection = serviceLocator.GetMapper();
    }

    protected override bool IsSnappingEnabled() => false;

    /// <summary>
    /// The fill and line colours share their colour channels and differ only in the first FromArgb
    /// argument: 0x80 for the fill, 0xB4 for the line.
    /// </summary>
    protected override Color GetPolygonColor() => Color.FromArgb(0x80, 0x00, 0xFF, 0x00);

    protected override Color GetDefaultLineColor() => Color.FromArgb(0xB4, 0x00, 0xFF, 0x00);

    protected override Color GetHighlightColor() => Color.FromRgb(0xFF, 0x80, 0x00);

    protected override ToolKind GetPageKey() => ToolKind.Currently;

    protected override InputMode ReadInputMode() => InputMode.AreaSelect;

    protected override ProjectItemType? ReadProjectItemType() => null;

    protected override bool IsPathValid(IReadOnlyList<Point2D> rectangle)
    {
        var poly = GeometryExtensions5.BuildPolygon(rectangle);
        // Points that give no polygon are rejected with false, and the collection is not changed.
        if (poly == null)
        {
            return false;
        }

        var matchingMembers = dataProvider.GetSelectableIn(poly);

        // The Ctrl key picks the direction: when held, the dragged area removes items;
        // otherwise it adds them.
        if (GetIsCtrlHeld())
        {
            itemCollection.RemoveItems(matchingMembers);
        }
        else
        {
            itemCollection.AddItems(System.Linq.Enumerable.ToArray(matchingMembers));
        }

        return true;
    }
}
