/*
 * Turns a visited item into a 3D extent and hands it to the flight controller, with one Visit
 * overload per item kind. Most overloads build an Envelope from the item's geometry or points, and
 * 2D outlines go through ToEnvelope, which takes the vertical range from heights that
 * measurementSource reports at the rectangle's four corners. Point elements get a fixed 20-meter
 * margin converted to the horizontal system's default length unit, color layers use the configured
 * minZ and maxZ, and area results span one unit above and below the water level. Position items
 * instead may switch the viewport to 3D and then add the camera rotation and location to the
 * flight controller.
 */
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Navigation;
using DorveTo.Core.Common.Domain.ViewportMode;
using DorveTo.Core.Common.Facade;

internal sealed class CoordinateEventHandler : ItemVisitor2
{
    /// <summary>
    /// Queried only by ToEnvelope, once per rectangle corner, to get the height range for 2D
    /// outlines.
    /// </summary>
    private readonly IMeasurementSource measurementSource;
    private readonly IFlightController flightController;
    private readonly IViewportService viewportService;
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
    private readonly HorizontalCoordinateSystem horizontalCoordinateSystem;
    /// <summary>
    /// Vertical extent used only for color layers, whose raster bounds carry no height.
    /// </summary>
    private readonly double minZ;
    private readonly double maxZ;

    public CoordinateEventHandler(IMeasurementSource measurementSource, IFlightController flightController, IViewportService viewportService, ICoordinateSystemFactory2 coordinateSystemFactory, HorizontalCoordinateSystem horizontalCoordinateSystem, double minZ, double maxZ)
    {
        this.measurementSource = measurementSource;
        this.flightController = flightController;
        this.viewportService = viewportService;
        this.coordinateSystemFactory = coordinateSystemFactory;
        this.horizontalCoordinateSystem = horizontalCoordinateSystem;
        this.minZ = minZ;
        this.maxZ = maxZ;
    }

    public override void Visit(PointElement element)
    {
        Vector32 position = element.GetLocation();
        // When there is no coordinate system, or it has no measurement system, default(LengthUnit)
        // becomes the target unit.
        LengthUnit lengthUnit = horizontalCoordinateSystem?.MeasurementSystem != null
            ? MeasurementSystemFacade.GetDefaultUnitSet(horizontalCoordinateSystem.MeasurementSystem.Value).LengthUnit
            : default(LengthUnit);
        // A 20-meter half-width in the target unit; with meters, a point at (100, 200, 5) gives a
        // box from (80, 180, -15) to (120, 220, 25).
        double margin = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, lengthUnit, 20d);
        flightController.SetOptions(new Envelope(position.X - margin, position.Y - margin, position.Z - margin, position.X + margin, position.Y + margin, position.Z + margin));
    }

    public override void Visit(IStyledItem item)
    {
        flightController.SetOptions(GeometryExtensions4.ToPolygonGeometry(item.GetStyle()));
    }

    public override void Visit(IStrokeStyleProvider provider)
    {
        flightController.SetOptions(GeometryExtensions.BoundsOf((IReadOnlyList<Vector32>)provider.GetStrokeStyle()));
    }

    public override void Visit(IMarkerStyle marker)
    {
        flightController.SetOptions(GeometryExtensions.BoundsOf(marker.Tin.GetPoints()));
    }

    public override void Visit(ITerrainSource source)
    {
        flightController.SetOptions(GeometryExtensions.BoundsOf(source.GetTerrainSource().GetPoints()));
    }

    public override void Visit(IDocumentModel2 model)
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape(model.GetGeometry());
        flightController.SetOptions(ToEnvelope(bounds));
    }

    public override void Visit(IScalableItem item)
    {
        // The grid is created from the horizontal system with ellipsoidal height and the item's z
        // offset as a float, and is disposed only after its bounds have been passed on.
        using (IElevationGrid grid = coordinateSystemFactory.CreateCoordinateSystem(item.GetValidatedFileText(), CoordinateSystemFacade.WithEllipsoidalHeight(horizontalCoordinateSystem), (float)item.GetOffsetZ()))
        {
            flightController.SetOptions(grid.GetBounds());
        }
    }

    public override void Visit(IColorLayer layer)
    {
        using (IRasterSource source = coordinateSystemFactory.CreateCompoundCoordinateSystem(layer.GetValidatedFileText(), horizontalCoordinateSystem))
        {
            Rectangle2 bounds = source.GetValue(string.Empty);
            flightController.SetOptions(new Envelope(bounds.GetMinX(), bounds.GetMinY(), minZ, bounds.GetMaxX(), bounds.GetMaxY(), maxZ));
        }
    }

    public override void Visit(AccountEvent accountEvent)
    {
        flightController.SetOptions(GeometryExtensions.BoundsOf(GeometryExtensions4.ToVertexList(accountEvent.Polyline3D)));
    }

    public override void Visit(PositionItem item)
    {
        // Switches to 3D only when the viewport is not already 3D and the camera rotation is not
        // close to nadir; a near-nadir view keeps the current mode.
        if (viewportService.GetViewportMode() != ViewportMode.Mode3D
            && !NavigationHelper.CameraResultIsCloseToNadir(item.Position.Rotation))
        {
            viewportService.SetViewportMode(ViewportMode.Mode3D);
        }

        flightController.AddItem(item.Position.Rotation);
        flightController.AddWaypoint(item.Position.Location);
    }

    public override void Visit(ICompositeItem item)
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape(item.GetOutline());
        flightController.SetOptions(ToEnvelope(bounds));
    }

    public override void Visit(IScopedItem item)
    {
        Rectangle2 bounds = GeometryExtensions.BoundsOf((IReadOnlyList<Point2D>)item.GetOutline());
        flightController.SetOptions(ToEnvelope(bounds));
    }

    public override void Visit(IPointSymbol symbol)
    {
        Envelope bounds = GeometryExtensions.BoundsOf(symbol.GetLayers().ToList());
        flightController.SetOptions(bounds);
    }

    public override void Visit(AreaResult result)
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape(result.GetClipPolygon());
        double margin = 1d;
        // The clip polygon supplies x and y, and z spans the water level plus or minus margin, so
        // a water level of 10 gives 9 to 11.
        Envelope envelope = new Envelope(bounds.GetMinX(), bounds.GetMinY(), result.GetWaterLevel() - margin, bounds.GetMaxX(), bounds.GetMaxY(), result.GetWaterLevel() + margin);
        flightController.SetOptions(envelope);
    }

    public override void Visit(IStyledLayer layer)
    {
        Rectangle2 bounds = GeometryExtensions.BoundsOf(layer.GetLayerKind());
        flightController.SetOptions(ToEnvelope(bounds));
    }

    /// <summary>
    /// Lifts a 2D rectangle to 3D by sampling heights at its four corners and using the lowest and
    /// highest as the z range; corner heights 3, 7, 5 and 4 give z from 3 to 7. Points inside the
    /// rectangle are not sampled, so ground between the corners that is higher or lower than all
    /// four lies outside the range.
    /// </summary>
    private Envelope ToEnvelope(Rectangle2 rectangle)
    {
        List<double> heights = new List<double>(4)
        {
            measurementSource.ComputeRangeValue(rectangle.GetMinX(), rectangle.GetMinY()),
            measurementSource.ComputeRangeValue(rectangle.GetMinX(), rectangle.GetMaxY()),
            measurementSource.ComputeRangeValue(rectangle.GetMaxX(), rectangle.GetMinY()),
            measurementSource.ComputeRangeValue(rectangle.GetMaxX(), rectangle.GetMaxY())
        };
        double lowest = heights.Min();
        double highest = heights.Max();
        return new Envelope(rectangle.GetMinX(), rectangle.GetMinY(), lowest, rectangle.GetMaxX(), rectangle.GetMaxY(), highest);
    }
}
