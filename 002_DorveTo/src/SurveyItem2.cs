/*
 * Holds three drawing and export helpers for survey maps. SurveyItem2 keeps its settings in a
 * property table and exposes typed getters and setters over it. PolylineEditor builds a line or
 * polygon from clicks. Its path list always ends in a live cursor point that follows the pointer,
 * with clicked points inserted before it. Each click, cursor move, undo or commit edits that list,
 * recomputes whether the last segment crosses the path, and redraws every temporary mark.
 * SurveyReportRenderer opens one writer per export kind at construction. It then turns points,
 * lines, polygons, symbols and surfaces into rows with lengths, areas and angles converted to
 * display units.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Property;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using Colors = DorveTo.Core.Common.Toolkit.Color.Colors;

/// <summary>
/// Item whose values all live in the property table from its base class; each accessor casts the
/// stored value, so a value of another type under that key fails the cast at read time.
/// </summary>
internal sealed class SurveyItem2 : VisibilityItem, IScalableItem, IAttachable2, IDocumentPart, IDescribable, IInputStatus,
    IVisibleItem, IPropertyProvider, AnchorSource
{
    public SurveyItem2(params ItemProperty[] properties) : base(properties)
    {
    }

    /// <summary>
    /// The text and flag getters both read the same ValidatedFileName entry, which stores one
    /// TextFlag holding both parts.
    /// </summary>
    public string GetValidatedFileText() =>
        ((TextFlag)GetProperties()[PropertyType.ValidatedFileName].Value).GetText();

    public bool GetValidatedFileFlag() =>
        ((TextFlag)GetProperties()[PropertyType.ValidatedFileName].Value).GetFlag();

    public TextFlag GetValidatedFile() => (TextFlag)GetProperties()[PropertyType.ValidatedFileName].Value;

    public void SetValidatedFile(TextFlag value) => GetProperties()[PropertyType.ValidatedFileName].Value = value;

    public double GetOffsetZ() => (double)GetProperties()[PropertyType.OffsetZ].Value;

    public void SetOffsetZ(double value) => GetProperties()[PropertyType.OffsetZ].Value = value;

    public int GetReadOrder() => (int)GetProperties()[PropertyType.ReadOrder].Value;

    public void SetReadOrder(int value) => GetProperties()[PropertyType.ReadOrder].Value = value;

    public ReadOnlyPointList GetClipPolygon() =>
        (ReadOnlyPointList)GetProperties()[PropertyType.ClipPolygon].Value;

    public void SetClipPolygon(ReadOnlyPointList value) =>
        GetProperties()[PropertyType.ClipPolygon].Value = value;


    /// <summary>
    /// Reports IScalableItem, not this concrete type, as the value type.
    /// </summary>
    public override Type GetValueType() => typeof(IScalableItem);

    /// <summary>
    /// Each explicit Accept sends this item to a different visitor or renderer method, so the same
    /// item is handled as a polyline by anchor visitors and as input by renderers.
    /// </summary>
    void AnchorSource.Accept(ItemVisitor3 visitor) => visitor.VisitPolyline(this);

    void IAttachable2.Attach(RenderBase renderer) => renderer.ApplyInput(this);

    protected override void Accept(ItemVisitor2 visitor) =>
        visitor.Visit(this);
}


// has one more layer not strictly necessary but means this class is the base for lines and polygons
internal abstract class PolylineEditor : SurveyMapViewModelBase
{
    private readonly DrawingStyle drawingStyle;

    private readonly IDrawingFactory drawingFactory;

    private readonly IObjectSource objectSource;

    private readonly GraphicsLayer graphicsLayer;

    private readonly IPagedSource pagedSource;

    private readonly bool showVertices;

    private IVisibleColorItem polygonMark;

    private IVisibleElement lineMark;

    private IVisibleElement cursorLineMark;

    /// <summary>
    /// True when the segment from the last placed point to the cursor point crosses the path; while
    /// set, clicks are ignored and lines take the highlight colour.
    /// </summary>
    private bool crossing;

    private bool closePolygon;

    private bool detachCursorSegment;

    /// <summary>
    /// Clicked points already in the path, so clicking the same spot twice does not add a duplicate
    /// vertex.
    /// </summary>
    private readonly HashSet<Point2D> placedPoints =
        new HashSet<Point2D>();

    /// <summary>
    /// Once drawing starts the final entry is the cursor point, not a placed vertex; for example
    /// [A, B, C, cursor] after three clicks.
    /// </summary>
    private readonly List<Point2D> path =
        new List<Point2D>();

    /// <summary>
    /// Marks for every entry in path, the cursor point included, rebuilt on each redraw.
    /// </summary>
    private readonly List<IPlottedItem> vertexMarks = new List<IPlottedItem>();


    public PolylineEditor(IServiceLocator locator, DrawingStyle style,
        IDrawingFactory factory, IObjectSource source,
        GraphicsLayer layer,
        IPagedSource pages, bool closePolygon, bool detachCursorSegment, bool showVertices) :
        base(locator)
    {
        drawingStyle = style;
        drawingFactory = factory;
        objectSource = source;
        graphicsLayer = layer;
        pagedSource = pages;

        this.closePolygon = closePolygon;
        this.detachCursorSegment = detachCursorSegment;
        this.showVertices = showVertices;
        // Pointer moves arrive through this subscription and drag the cursor point.
        GetItemIdChanges().Subscribe(new Action<Vector32?>(OnCursorMoved));
    }

    protected override bool CanPublishSelection() => false;

    protected override bool CanUpdateSelectionGroup() => false;

    protected override bool ShouldClearSelection() => false;

    protected override bool IsGroupingEnabled() => false;

    protected override bool GetInitialSelection() => false;

    protected override bool CanCopyLabels() => true;

    protected override bool GetDefaultInputState() => true;

    protected override bool GetCurrentInputState() => false;

    protected override void OnListeningStarted()
    {
    }

    /// <summary>
    /// Passes every current mark to the graphics layer without clearing the fields; Redraw does the
    /// same and also drops them.
    /// </summary>
    protected sealed override void ResetDrawingState()
    {
        foreach (var item in vertexMarks) graphicsLayer.Visit(item);
        if (polygonMark != null) graphicsLayer.Visit(polygonMark);
        if (lineMark != null) graphicsLayer.Visit(lineMark);
        if (cursorLineMark != null) graphicsLayer.Visit(cursorLineMark);
    }

    protected sealed override void OnExitDrawingMode()
    {
        CommitPath();
    }

    /// <summary>
    /// Undo step: with at least one real vertex before the cursor, removes the newest placed point,
    /// the one just before the cursor, so [A, B, C, cursor] becomes [A, B, cursor]; with fewer than
    /// three entries it discards the whole path and leaves drawing mode.
    /// </summary>
    protected override Task LoadCoreAsync()
    {
        var count = path.Count;
        if (count >= 3)
        {
            var index = count - 2;
            var item = path[index];
            path.RemoveAt(index);
            placedPoints.Remove(item);
        }
        else
        {
            path.Clear();
            placedPoints.Clear();
            SetDrawingMode(BreaklineStatus.None);
        }

        Redraw();

        return Task.CompletedTask;
    }

    /// <summary>
    /// Adds the clicked location to the path; nothing happens unless the event carried a previous
    /// location.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();

        //must get an event with coordinate, otherwise don't.
        if (GetPreviousLocation() != null)
        {
            var item = GeometryHelper.ToPoint(GetPreviousLocation().GetFirst());

            // The first click stores the point twice, once as the vertex and once as the cursor
            // point that later moves follow.
            if (path.Count == 0)
            {
                //add two of them and update both
                path.Add(item);
                path.Add(item);
            }
            else
            {
                // A click is refused while the cursor segment crosses the path or when the point
                // was already placed; otherwise it goes just before the cursor point.
                if (!crossing && !placedPoints.Contains(item))
                {
                    placedPoints.Add(item);
                    path.Insert(path.Count - 1, item);
                }
            }

            SetDrawingMode(BreaklineStatus.Nominal);
            Redraw();
        }
    }

    protected override void OnDrawingEnded()
    {
        base.OnDrawingEnded();
        OnExitDrawingMode();
    }

    protected void CommitPath()
    {
        var minNeeded = closePolygon ? 3 : 2;
        //need to have enough points in the list
        if ((detachCursorSegment
                ? path.Count - 1
                : path.Count) >= minNeeded)
        {
            // With enough vertices, a crossing or a failed IsPathValid check returns early and
            // keeps the path for further editing; with too few, the path is discarded without any
            // check, e.g. a polygon [A, B, cursor] in detached mode has 2 vertices and is simply
            // cleared.
            if (!IsPathSimple()) return;
            var shifted = path.ToList();
            if (detachCursorSegment)
                if (shifted.Count > 1)
                    shifted.RemoveAt(shifted.Count - 1);
            if (!IsPathValid(shifted)) return;
        }

        path.Clear();
        placedPoints.Clear();
        crossing = false;

        SetDrawingMode(BreaklineStatus.None);
        Redraw();
    }

    /// <summary>
    /// Moves the cursor point to the new location and rechecks only the segment from the last
    /// placed point to it.
    /// </summary>
    private void OnCursorMoved(Vector32? location)
    {
        //update the most recent guy with the new location
        if (location != null && path.Count > 0)
        {
            path[path.Count - 1] =
                GeometryHelper.ToPoint(location.Value);
            crossing = HasCrossing(path, path.Count - 2);
            Redraw();
        }
    }

    /// <summary>
    /// Returns true if any point repeats, if the chosen segment has equal ends, or if it meets any
    /// other consecutive segment of the list.
    /// </summary>
    private bool HasCrossing(IReadOnlyList<Point2D> points, int skipIndex)
    {
        //make sure all points are unique
        if (points.ToHashSet().Count < points.Count) return true;

        //this function checks whether the point at the subscript will intersect any of the path's future lines
        var index = skipIndex;
        // The modulo wraps the last index to 0, so passing the last index tests the closing
        // segment back to the first point.
        var nextIndex = (skipIndex + 1) % points.Count;
        //get the line segment from this pair of points
        var a = points[index];
        var b = points[nextIndex];
        if (a == b) return true;
        var segmentA = new PointPair2(a, b);

        // Segments are taken as i to i+1 without wrap-around, so the closing segment is compared
        // only when it is the chosen one.
        for (var i = 0; i < points.Count - 1; i++)
        {
            if (i != index)
            {
                var c = points[i];
                var d = points[i + 1];
                if (c == d) return true;
                var segmentB = new PointPair2(c, d);

                if (GeometryExtensions3.IntersectsWith(segmentA, segmentB, false)) return true;
            }
        }

        //nothing crossed successfully
        return false;
    }

    /// <summary>
    /// Lines always pass; for polygons, drops the cursor point (or a trailing duplicate of the last
    /// vertex) and then checks both the closing segment and the last placed segment.
    /// </summary>
    private bool IsPathSimple()
    {
        //this function should check to just make sure what we have so far isn't crossing successfully

        if (!closePolygon) return true;

        var points = path.ToList();

        //remove the residual operational point at the end
        if (detachCursorSegment)
        {
            if (points.Count > 1)
                points.RemoveAt(points.Count - 1);
        }
        else if (points[points.Count - 1] == points[points.Count - 2])
        {
            //if it is more than 1, just remove the residual point since it matches the one behind it
            points.RemoveAt(points.Count - 1);
        }

        // Fewer than three vertices cannot form a polygon, so it is reported as not simple.
        if (points.Count < 3) return false;
        return !HasCrossing(points, points.Count - 1) &&
               !HasCrossing(points, points.Count - 2);
    }

    private void Redraw()
    {
        // The placed-path colour turns to highlight on a crossing only when the cursor segment is
        // not drawn separately; the cursor segment itself turns to highlight whenever there is a
        // crossing.
        var backCourt = !detachCursorSegment && crossing
            ? GetHighlightColor()
            : GetDefaultLineColor();
        var link = crossing ? GetHighlightColor() : drawingStyle.TemporaryLineSegmentColor;
        var points = path.ToList();
        var temporaryPoints = new List<Point2D>();

        // In detached mode the cursor segment is drawn on its own from the last vertex to the
        // cursor, and on to the first vertex for polygons, and the cursor point is removed from
        // the main line; e.g. [A, B, C, cursor] gives temporary [C, cursor, A] and main [A, B, C].
        if (detachCursorSegment)
            if (points.Count >= 2)
            {
                temporaryPoints.Add(points[points.Count - 2]);
                temporaryPoints.Add(points[points.Count - 1]);
                if (closePolygon && points.Count >= 3)
                    temporaryPoints.Add(points[0]);
                points.RemoveAt(points.Count - 1);
            }

        //if closing a polygon, add the first point at the end
        if (closePolygon && points.Count > 2) points.Add(path[0]);

        var polygon = closePolygon ? GeometryExtensions5.BuildPolygon(points) : null;

        ReadOnlyFrameList linestring = GeometryExtensions4.MakeValidPath(points);

        ReadOnlyFrameList backLinestring = GeometryExtensions4.MakeValidPath(temporaryPoints);

        // Old marks are removed and new ones created while the object source payload is locked, so
        // the two steps are not interleaved with other users of that payload.
        lock (objectSource.GetPayload())
        {
            foreach (var temp in vertexMarks)
            {
                graphicsLayer.Visit(temp);
            }

            vertexMarks.Clear();

            if (polygonMark != null)
            {
                graphicsLayer.Visit(polygonMark);
                polygonMark = null;
            }

            if (lineMark != null)
            {
                graphicsLayer.Visit(lineMark);
                lineMark = null;
            }

            if (cursorLineMark != null)
            {
                graphicsLayer.Visit(cursorLineMark);
                cursorLineMark = null;
            }

            // Vertex marks are placed for each path entry after mapping it through the paged
            // source.
            if (showVertices)
                foreach (var point in path)
                {
                    var coords =
                        pagedSource.GetPage(point, null);

                    vertexMarks.Add(drawingFactory.CreatePoint(
                        coords, true,
                        Colors.White,
                        ColorValue.MaximumChannel,
                        PointSymbolSize.Small, false));
                }

            if (polygon != null)
                polygonMark = drawingFactory
                    .CreateDimension(SurveyItemFactory.ToItemGroup(polygon),
                        GetPolygonColor(), true);

            // Each mark is created only when its geometry builder returned a result, and otherwise
            // stays null after the reset above.
            if (linestring != null)
                lineMark =
                    drawingFactory.CreateArea(
                        linestring, -0.1F, backCourt, LineThickness.Normal,
                        true, true);

            if (backLinestring != null)
                cursorLineMark = drawingFactory.CreateArea(
                    backLinestring, -0.1F, link, LineThickness.Normal, true, true);
        }
    }

    /// <summary>
    /// Subclasses pick the colours and the final acceptance rule applied on commit.
    /// </summary>
    protected abstract Color GetDefaultLineColor();
    protected abstract Color GetPolygonColor();
    protected abstract Color GetHighlightColor();

    protected abstract bool IsPathValid(IReadOnlyList<Point2D> shifted);
}

/// <summary>
/// Export tool that writes each kind of map item through its own writer, with measured values given
/// in display units.
/// </summary>
internal sealed class SurveyReportRenderer : ToolBase
{
    private readonly FileTask fileTask;

    private IDictionary<ExportKind, IDrawingWriter> writers;

    public SurveyReportRenderer(ProjectDocument document,
        IUnitSettings2 units,
        FileTask fileTask,
        IToastPresenter toasts) :
        base(document, units, toasts)
    {
        this.fileTask = fileTask;

        CreateWriters();
    }

    private ProjectDocument GetDocument() => (ProjectDocument)GetContext();

    /// <summary>
    /// Clears every writer's content when the tool runs.
    /// </summary>
    protected override void OnExecute()
    {
        foreach (var writer in writers.Values) writer.Clear();
    }

    protected override void ApplyHwx(PointElement point, string layerName)
    {
        writers[ExportKind.Point].WritePoint(point.GetLocation(),
            point.GetName(), point.GetOrder(), layerName);
    }

    /// <summary>
    /// For a line from its first to its last point, the percentage is the slope's tangent times
    /// 100, so a 45 degree slope gives 100; the bearing between the same two points is written in
    /// degrees.
    /// </summary>
    protected override void ApplyEvu(IStyledItem item, string layerName)
    {
        var line = item.GetStyle();
        var slope = GeometryHelper.GetSlopeAngle(line.First(), line.Last());
        var distOnGrid = host.LengthToDisplay(GeometryExtensions4.GetLength(GeometryExtensions4.ToPath(line)));
        var dist = host.LengthToDisplay(GeometryExtensions4.GetLength(line));
        var percMatch = slope.Tangent() * 100d;
        var magneticInclination = slope.ToDegrees();
        var deviation = GeometryHelper.GetBearing(line.First(), line.Last()).ToDegrees();
        var units = host.GetUnitSet();
        // With no unit set available the unit description is null.
        var unitsDesc = units.HasValue
            ? MeasurementSystemFacade.GetDescription(units.Value.MeasurementSystem)
            : default(string);

        writers[ExportKind.PolyLine].WriteLine(item.GetStyle(), item.GetName(), item.GetOrder(),
            distOnGrid, dist, percMatch, magneticInclination, deviation, unitsDesc, layerName);
    }

    /// <summary>
    /// Writes area, perimeter of the closed polygon, and length of the closed ring, all converted
    /// to display units.
    /// </summary>
    protected override void ApplyFjp(IStrokeStyleProvider provider, string layerName)
    {
        var ring = provider.GetStrokeStyle();
        var area = host.AreaToDisplay(GeometryExtensions5.ComputeArea(GeometryExtensions5.ToPolygon(ring)));
        var perimeter = host.LengthToDisplay(GeometryExtensions4.GetLength(GeometryExtensions5.ToClosedPolygon(GeometryExtensions5.ToPolygon(ring))));
        var outlineLength = host.LengthToDisplay(GeometryExtensions4.GetLength(GeometryExtensions5.ToClosedRing(ring)));
        var units = host.GetUnitSet();
        var unitsDesc = units.HasValue
            ? MeasurementSystemFacade.GetDescription(units.Value.MeasurementSystem)
            : default(string);
        writers[ExportKind.TriangleMesh].WriteCircle
        (ring, provider.GetName(), provider.GetOrder(), area, perimeter, outlineLength, unitsDesc, layerName);
    }

    protected override void ApplyHxa(HighlightFeature feature, string layerName)
    {
    }

    /// <summary>
    /// Each layer point of a symbol becomes its own point row with the symbol's name and order.
    /// </summary>
    protected override void ApplyImw(IPointSymbol symbol, string layerName)
    {
        foreach (var point in symbol.GetLayers())
            writers[ExportKind.Point].WritePoint(point,
                symbol.GetName(), symbol.GetOrder(), layerName);
    }

    protected override void ApplyJra(IMarkerStyle style, string layerName)
    {
        var units = host.GetUnitSet();
        var unitsDesc = units.HasValue
            ? MeasurementSystemFacade.GetDescription(units.Value.MeasurementSystem)
            : default(string);

        var outline = MeshExtensions.TraceOutline(style.Tin);
        IEnumerable<ItemSequence> perimeter;
        // Surfaces are written either as one envelope per face triangle or as the outline rings
        // with the leader ring placed first.
        if (style.ShowSurfaceTin)
        {
            perimeter = MeshExtensions.GetFaceTriangles(style.Tin).Select(tri => TriangleGeometry.ToEnvelope(tri));
        }
        else
        {
            var rings = outline.GetMembers().ToList();
            rings.Insert(0, outline.GetLeader());
            perimeter = rings;
        }

        var volume = host.AreaToDisplay(MeshExtensions.ComputeArea3D(style.Tin));
        // Area is the sum of each face triangle's 2D area before conversion to display units.
        var area = host.AreaToDisplay(MeshExtensions.GetFaceTriangles(style.Tin)
            .Sum(tri => TriangleGeometry.Area(TriangleGeometry.ToTriangle2D(tri))));
        var planArea = host.LengthToDisplay(GeometryExtensions5.GetPerimeter(GeometryExtensions5.ToPolygon(outline.GetLeader())));
        var ringArea = host.LengthToDisplay(GeometryExtensions5.GetPerimeter(outline.GetLeader()));
        writers[ExportKind.Surface].WriteCircles(perimeter,
            style.GetName(), style.GetOrder(), area, volume, planArea, ringArea, layerName, unitsDesc);

        // Contours are grouped by elevation; each group's elevation is converted once and shared
        // by all its polylines.
        if (style.ShowSurfaceContours)
            foreach (var group in MeshExtensions.ContourGroups(style.Tin, style.ContourInterval))
            {
                var elevation = host.LengthToDisplay(group.Key);
                foreach (var contour in group)
                    writers[ExportKind.Line].WritePolyline(contour,
                        style.GetName(), style.GetOrder(), elevation, unitsDesc, layerName);
            }
    }

    /// <summary>
    /// Every output path starts from the document's folder and file name without extension, e.g.
    /// folder/site.ext gives folder/site_Points; an absent coordinate system yields an empty WKT
    /// string.
    /// </summary>
    private void CreateWriters()
    {
        var wkt = GetDocument().GetCoordinateSystem()?.Wkt ?? string.Empty;
        var nominal = Path.Combine(Path.GetDirectoryName(GetDocument().GetFilePath()),
            Path.GetFileNameWithoutExtension(GetDocument().GetFilePath()));

        writers = new Dictionary<ExportKind, IDrawingWriter>(4)
        {
            {
                ExportKind.Point,
                fileTask.CreateQuery($"{nominal}_Points",
                    ExportKind.Point, wkt)
            },

            {
                ExportKind.PolyLine,
                fileTask.CreateQuery($"{nominal}_FlatLines",
                    ExportKind.PolyLine, wkt)
            },

            {
                ExportKind.Line,
                fileTask.CreateQuery(nominal + StringResolver.ResolveString(-1973150904),
                    ExportKind.Line, wkt)
            },

            {
                ExportKind.TriangleMesh,
                fileTask.CreateQuery($"{nominal}_FlatCircles",
                    ExportKind.TriangleMesh, wkt)
            },

            {
                ExportKind.Surface,
                fileTask.CreateQuery($"{nominal}_Triangles",
                    ExportKind.Surface, wkt)
            }
        };
    }
}
