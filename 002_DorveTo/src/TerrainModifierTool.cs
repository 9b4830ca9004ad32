using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// The tool of the replace-terrain mode: the user draws a closed polygon on the terrain, and the
/// area inside it becomes a Replace-type TIN terrain modifier whose outline takes the terrain's
/// heights at the drawn vertices.
/// </summary>
internal sealed class TerrainModifierTool : PolylineEditor
{
    private readonly DrawingStyle drawingStyle;
    private readonly IListSelection listSelection;
    private readonly IProjectItemNamer projectItemNamer;
    private readonly IItemFactory itemFactory;
    private readonly IStatisticsProvider statisticsProvider;
    private readonly IPagedSource pagedSource;
    private readonly IEventStreamProvider eventStreamProvider;

    public TerrainModifierTool(IServiceLocator serviceLocator, DrawingStyle drawingStyle, IDrawingFactory drawingFactory,
        IObjectSource objectSource, GraphicsLayer graphicsLayer, IListSelection listSelection, IProjectItemNamer projectItemNamer,
        IItemFactory itemFactory, IStatisticsProvider statisticsProvider, IPagedSource pagedSource, IEventStreamProvider eventStreamProvider)
        : base(serviceLocator, drawingStyle, drawingFactory, objectSource, graphicsLayer, pagedSource, true, false, true)
    {
        this.drawingStyle = drawingStyle;
        this.listSelection = listSelection;
        this.projectItemNamer = projectItemNamer;
        this.itemFactory = itemFactory;
        this.statisticsProvider = statisticsProvider;
        this.pagedSource = pagedSource;
        this.eventStreamProvider = eventStreamProvider;
    }

    protected override bool IsSnappingEnabled() => false;

    protected override Color GetDefaultLineColor() => drawingStyle.TinLineColor;

    protected override Color GetPolygonColor() => Color.FromArgb(0x80, 0x00, 0x80, 0xFF);

    protected override Color GetHighlightColor() => Colors.Red;

    protected override ToolKind GetPageKey() => ToolKind.TinTerrainRemove;

    protected override InputMode ReadInputMode() => InputMode.ReplaceTerrain;

    protected override ProjectItemType? ReadProjectItemType() => ProjectItemType.TinTerrainModifier;

    /// <summary>
    /// A polygon that gives no ring or no shape is rejected and nothing is added.
    /// </summary>
    protected override bool IsPathValid(IReadOnlyList<Point2D> polygon)
    {
        Surface2 shape;
        using (IMeasurementSource terrain = pagedSource.GetItemAt(null, 100))
        {
            ItemSequence ring = GeometryExtensions5.BuildRing(polygon.Select(point => terrain.GetCoordinateWithValue(point)).ToList());
            shape = ring == null ? null : ContourBuilder.BuildShape(ring);
        }
        if (shape == null)
        {
            return false;
        }

        string name = projectItemNamer.GetTypeName(ProjectItemType.TinTerrainModifier);
        int? order = projectItemNamer.GetTypeOrder(ProjectItemType.TinTerrainModifier);
        return itemFactory.CreateTerrainModifier(name, order, listSelection.GetSelectedCount(), eventStreamProvider.GetIndex(),
            true, shape, statisticsProvider.GetMissingCount(), TinTerrainModifierType.Replace) != null;
    }
}
