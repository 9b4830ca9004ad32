/*
 * An interactive map tool that offsets a selected base line or polygon by a distance chosen from
 * the current pointer location. The base comes from the constructor argument and later from
 * single-item selection changes. Whenever GetItemIdChanges emits, the tool finds the nearest point
 * on the base geometry and the matching offset point and side, then redraws a temporary connector
 * and offset preview. Publishing recomputes the offsets with elevations from the measurement
 * source and creates them as new line items in one deferred batch. Offset elevation follows the
 * settings' Z method: draped on terrain, shifted by a fixed delta, or raised by slope times
 * distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class OffsetLineMode : SurveyMapViewModelBase
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly ISnapCalculator _snapCalculator;
    private readonly DrawingStyle _drawingStyle;
    private readonly IObjectSource _lockSource;
    private readonly ISelectionState _selectionState;
    private readonly DrawingLayer _drawingLayer;
    private readonly IListSelection _listSelection;
    private readonly Notifier _notifier;
    private readonly IOffsetSettings _offsetSettings;
    private readonly IObservableList _observableList;
    private readonly IItemFactory _itemFactory;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IDrawingFactory _drawingFactory;
    private readonly GraphicsLayer _graphicsLayer;
    /// <summary>
    /// Preview shapes created by _drawPreview; _clearPreview passes each to _graphicsLayer.Visit
    /// and then empties the list.
    /// </summary>
    private readonly List<IActiveSelectionView> _offsetPreviewLines;

    private IPropertyProvider _baseLine;
    /// <summary>
    /// Edges of the base geometry, cached by _setBaseLine so that location updates do not rebuild
    /// them.
    /// </summary>
    private IReadOnlyList<LineSegment> _baseLineSegments;
    /// <summary>
    /// 3D point on the base nearest the current location; null when there is no location or no
    /// edge.
    /// </summary>
    private Vector32? _baseLineTestPoint;
    private IActiveSelectionView _connectorLine;
    private ChildItem _testBase;
    /// <summary>
    /// Side flag used only for IStyledItem bases, where a true value negates the offset distance in
    /// _calculateOffsets.
    /// </summary>
    private bool _baseLineOffsetOnLeft;
    /// <summary>
    /// 2D point the offset passes through; set together with _baseLineTestPoint, and both must be
    /// set for any offset to be computed.
    /// </summary>
    private Point2D? _offsetPoint;

    private readonly IMeasurementSource _measurementSource;

    public OffsetLineMode(IServiceLocator serviceLocator, IUnitSettings2 unitSettings, ISnapCalculator snapCalculator,
        DrawingStyle drawingStyle, IObjectSource lockSource, IListSelection listSelection, Notifier notifier,
        IOffsetSettings offsetSettings, IObservableList observableList, IItemFactory itemFactory,
        IPagedSource pagedSource, IEventStreamProvider eventStreamProvider, IPropertyProvider initialBaseLine) : base(serviceLocator)
    {
        _unitSettings = unitSettings;
        _snapCalculator = snapCalculator;
        _drawingStyle = drawingStyle;
        _lockSource = lockSource;
        _selectionState = serviceLocator.GetReader();
        _drawingLayer = serviceLocator.GetRepository();
        _listSelection = listSelection;
        _notifier = notifier;
        _offsetSettings = offsetSettings;
        _observableList = observableList;
        _itemFactory = itemFactory;
        _eventStreamProvider = eventStreamProvider;
        _drawingFactory = serviceLocator.GetValidator();
        _graphicsLayer = serviceLocator.GetBuilder();

        _offsetPreviewLines = new List<IActiveSelectionView>();

        // Runs before the subscriptions exist, so a null or non-primary initial base leads to
        // ExitDrawing straight from the constructor.
        _setBaseLine(initialBaseLine);
        subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(
            serviceLocator.GetMapper().GetItemChanges(), _onSelectedNodesChanged));

        // Measurement source used for final terrain elevations; ResetDrawingState disposes it.
        _measurementSource = pagedSource.GetItemAt(null, 100);

        // Each emission recomputes the test location and redraws the preview from the current
        // location.
        GetItemIdChanges().Subscribe(_ => _updatePreview());
    }

    protected IMeasurementSource GetProjector()
    {
        return _measurementSource;
    }

    protected override bool IsGroupingEnabled()
    {
        return false;
    }

    protected override bool ShouldClearSelection()
    {
        return false;
    }

    protected override bool CanPublishSelection()
    {
        return true;
    }

    protected override bool GetInitialSelection()
    {
        return false;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return true;
    }

    protected override bool IsSnappingEnabled()
    {
        return false;
    }

    protected override bool GetDefaultInputState()
    {
        return true;
    }

    protected override bool GetCurrentInputState()
    {
        return false;
    }

    protected override bool CanCopyLabels()
    {
        return true;
    }

    protected override void OnListeningStarted()
    {
    }

    /// <summary>
    /// Removes all preview graphics and disposes the measurement source obtained in the
    /// constructor.
    /// </summary>
    protected override void ResetDrawingState()
    {
        _clearPreview();
        GetProjector().Dispose();
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.OffsetLine;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.OffsetLine;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    /// <summary>
    /// The base line is recorded first because the base call can change it through selection
    /// events. If it changed, the offsets belong to the new base, so nothing is created. A non-null
    /// _connectorLine shows that the last preview had both a test point and an offset point.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        IPropertyProvider previousBaseLine = _baseLine;
        base.PublishCurrentSelection();
        if (_baseLine != previousBaseLine)
            return;

        if (_connectorLine != null)
        {
            // false selects final elevations from the measurement source instead of the preview
            // lookup.
            Tuple<List<ItemSequence>, List<ItemList>> offsets = _calculateOffsets(false);
            List<ItemSequence> sequences = offsets.Item1;
            List<ItemList> lines = offsets.Item2;

            LineThickness width;
            Color color;
            // Width and colour are copied from the base, so the new items keep its stroke.
            if (_baseLine is IStrokeStyleProvider strokeStyleProvider)
            {
                width = strokeStyleProvider.Width;
                color = strokeStyleProvider.GetStrokeColor();
            }
            else if (_baseLine is IStyledItem styledItem)
            {
                width = styledItem.Width;
                color = styledItem.GetColor();
            }
            else
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-1973151809));
            }

            // Creation is deferred so observers of the list see all new items as one batch.
            using (_observableList.DeferChanges())
            {
                foreach (ItemSequence sequence in sequences)
                {
                    // Null entries are skipped rather than passed to the factory.
                    if (sequence != null)
                    {
                        _itemFactory.CreateExtendedLineStyle(_baseLine.GetName(), _baseLine.GetOrder(),
                            _listSelection.GetSelectedCount(), _eventStreamProvider.GetIndex(), true, sequence,
                            width, color, false, false, null, null);
                    }
                }

                foreach (ItemList line in lines)
                {
                    if (line != null)
                    {
                        _itemFactory.CreateLineStyle(_baseLine.GetName(), _baseLine.GetOrder(),
                            _listSelection.GetSelectedCount(), _eventStreamProvider.GetIndex(), true, line,
                            width, color, false, null, null);
                    }
                }
            }
        }
    }

    protected override Task StopCoreAsync()
    {
        // Stopping always returns the Z method to on-terrain.
        _offsetSettings.SetOffsetZMethod(OffsetZMethod.OnTerrain);
        return base.StopCoreAsync();
    }

    protected override Task UpdateCoreAsync()
    {
        // Updating switches the Z method to DeltaZ before notifying and running the base update.
        _offsetSettings.SetOffsetZMethod(OffsetZMethod.DeltaZ);
        _notifier.NotifyAsync();
        return base.UpdateCoreAsync();
    }

    /// <summary>
    /// Finds the offset edge nearest the point in 2D and linearly interpolates Z along it by the 2D
    /// distance ratio. Example: edge (0,0,10) to (10,0,20) with point (4,3) projects to (4,0),
    /// distance 3, ratio 0.4, elevation 14. With no edges it returns NaN.
    /// </summary>
    private static double _getOffsetElevation(Point2D point, List<ItemList> lines, List<ItemSequence> sequences)
    {
        List<LineSegment> segments = lines.SelectMany(line => GeometryExtensions4.GetEdges(line)).ToList();
        segments.AddRange(sequences.SelectMany(sequence => GeometryExtensions5.GetEdges(sequence)));

        double closestDistance = double.MaxValue;
        double elevation = double.NaN;

        foreach (LineSegment segment in segments)
        {
            PointPair2 segment2D = GeometryExtensions3.ProjectTo2D(segment);
            Point2D projected = GeometryExtensions3.ProjectPoint(segment2D, point, true);
            double distance = GeometryHelper.Distance(point, projected);
            // Strict comparison keeps the earliest edge when distances tie.
            if (distance < closestDistance)
            {
                double ratio = GeometryHelper.Distance(segment2D.Start, projected) / segment2D.Length();
                elevation = segment.start.Z + ratio * (segment.end.Z - segment.start.Z);
                closestDistance = distance;
            }
        }

        return elevation;
    }

    /// <summary>
    /// Places the offset point at a vertex where two edges meet. Each edge's right normal is taken
    /// and averaged into a bisector. The cross-product sign against the corner-to-target vector
    /// picks which edge's normal the target is projected onto. The point is the corner moved by
    /// that projection. OnLeft is true when the projection is zero or negative.
    /// </summary>
    private static (Point2D Point, bool OnLeft) _getCornerOffset(Point2D previous, Point2D corner, Point2D next, Point2D target)
    {
        UnitVector2 firstNormal = GeometryHelper.Direction(previous, corner).Right;
        UnitVector2 secondNormal = GeometryHelper.Direction(corner, next).Right;
        UnitVector2 bisector = VectorMath.Average(firstNormal, secondNormal);
        Vector2D toTarget = GeometryHelper.Difference(corner, target);

        Vector2D offset;
        bool onRight;
        if (VectorMath.Cross(bisector, toTarget) < 0d)
        {
            double projection = VectorMath.Dot(toTarget, firstNormal);
            offset = VectorMath.Scale(firstNormal, projection);
            onRight = projection > 0d;
        }
        else
        {
            double projection = VectorMath.Dot(toTarget, secondNormal);
            offset = VectorMath.Scale(secondNormal, projection);
            onRight = projection > 0d;
        }

        return (corner + offset, !onRight);
    }

    /// <summary>
    /// Returns empty lists unless both the test point and the offset point are set. forPreview only
    /// chooses where draped elevations come from: the selection state while previewing, the
    /// measurement source when publishing.
    /// </summary>
    private Tuple<List<ItemSequence>, List<ItemList>> _calculateOffsets(bool forPreview)
    {
        List<ItemSequence> sequences = new List<ItemSequence>();
        List<ItemList> lines = new List<ItemList>();

        if (_baseLineTestPoint.HasValue)
        {
            if (_offsetPoint.HasValue)
            {
                bool keepOriginal = false;
                AnalysisProfile analysisProfile = _offsetSettings.GetProfile();
                List<ItemSequence> offsetSequences = new List<ItemSequence>();
                List<ItemList> offsetLines = new List<ItemList>();
                // The offset distance is the 2D distance between the base test point and the
                // offset point. Its sign is decided below.
                double distance = GeometryHelper.Distance(GeometryHelper.To2D(_baseLineTestPoint.Value), _offsetPoint.Value);

                if (_baseLine is IStrokeStyleProvider strokeStyleProvider)
                {
                    // For a polygon the distance is negated when the offset point lies inside it,
                    // so inside and outside offsets differ by sign.
                    if (GeometryExtensions5.ContainsPoint(GeometryExtensions5.ToPolygon(strokeStyleProvider.GetStrokeStyle()), _offsetPoint.Value))
                        distance = -distance;

                    List<ItemSequence> offsetPolygon = OffsetGeometry.OffsetPointFeatures(strokeStyleProvider.GetStrokeStyle(),
                        distance, analysisProfile, keepOriginal);
                    offsetSequences.AddRange(offsetPolygon);
                }
                else if (_baseLine is IStyledItem styledItem)
                {
                    // For a line the side flag from _setBaseLineTestLocation sets the sign.
                    if (_baseLineOffsetOnLeft)
                        distance = -distance;

                    (List<ItemSequence>, List<ItemList>) offsetLine = OffsetGeometry.OffsetLineFeatures(styledItem.GetStyle(),
                        distance, analysisProfile, keepOriginal);
                    offsetSequences.AddRange(offsetLine.Item1);
                    offsetLines.AddRange(offsetLine.Item2);
                }
                else
                {
                    // Bases that are neither polygon nor line are rejected, matching the same
                    // check in PublishCurrentSelection.
                    throw new InvalidOperationException(StringResolver.ResolveString(-1973151809));
                }

                double zOffset = 0d;
                bool onTerrain = false;
                switch (_offsetSettings.GetOffsetZMethod())
                {
                    case OffsetZMethod.OnTerrain:
                        onTerrain = true;
                        break;
                    case OffsetZMethod.DeltaZ:
                        zOffset = _offsetSettings.GetOffset();
                        break;
                    // The slope rise uses the absolute distance, so inward and outward offsets
                    // rise alike. Example: a slope whose tangent is 0.5 over distance 4 gives
                    // zOffset 2.
                    case OffsetZMethod.Slope:
                        Angle slope = _offsetSettings.GetAngle();
                        zOffset = Math.Tan(slope.Ordinate) * Math.Abs(distance);
                        break;
                    default:
                        // Any Z method outside the three handled values throws.
                        throw new ArgumentOutOfRangeException();
                }

                foreach (ItemSequence sequence in offsetSequences)
                {
                    ItemSequence result;
                    if (onTerrain)
                    {
                        // On terrain each vertex's Z is replaced from a 2D lookup, so the offset's
                        // own Z is ignored.
                        if (forPreview)
                            result = GeometryExtensions5.BuildRing(sequence.Select(point => _selectionState.FindSelectedItem(GeometryHelper.To2D(point))));
                        else
                            result = GeometryExtensions5.BuildRing(sequence.Select(point => GetProjector().GetCoordinateWithValue(GeometryHelper.To2D(point))));
                    }
                    else
                    {
                        // A zero delta keeps the offset sequence as returned. Otherwise each
                        // vertex is rebuilt with Z shifted by zOffset.
                        result = zOffset != 0d
                            ? GeometryExtensions5.BuildRing(sequence.Select(point => new Vector32(point.X, point.Y, point.Z + zOffset)))
                            : sequence;
                    }

                    // Null results from the ring builders are dropped.
                    if (result != null)
                        sequences.Add(result);
                }

                foreach (ItemList line in offsetLines)
                {
                    ItemList result;
                    // Open offset lines follow the same three elevation rules as the sequences
                    // above.
                    if (onTerrain)
                    {
                        if (forPreview)
                            result = GeometryExtensions4.MakeValidRing(line.Select(point => _selectionState.FindSelectedItem(GeometryHelper.To2D(point))));
                        else
                            result = GeometryExtensions4.MakeValidRing(line.Select(point => GetProjector().GetCoordinateWithValue(GeometryHelper.To2D(point))));
                    }
                    else
                    {
                        result = zOffset != 0d
                            ? GeometryExtensions4.MakeValidRing(line.Select(point => new Vector32(point.X, point.Y, point.Z + zOffset)))
                            : line;
                    }

                    if (result != null)
                        lines.Add(result);
                }
            }
        }

        return new Tuple<List<ItemSequence>, List<ItemList>>(sequences, lines);
    }

    /// <summary>
    /// Setting the fields back to null matters: PublishCurrentSelection treats a null
    /// _connectorLine as no preview to publish.
    /// </summary>
    private void _clearPreview()
    {
        if (_connectorLine != null)
        {
            _graphicsLayer.Visit(_connectorLine);
            _connectorLine = null;
        }

        if (_testBase != null)
        {
            _graphicsLayer.Visit(_testBase);
            _testBase = null;
        }

        foreach (IActiveSelectionView line in _offsetPreviewLines)
            _graphicsLayer.Visit(line);

        _offsetPreviewLines.Clear();
    }

    /// <summary>
    /// Only a single selected node supplies a base. Zero or several selected nodes pass null, which
    /// exits drawing.
    /// </summary>
    private void _onSelectedNodesChanged(IEnumerable<ITreeNode> selectedNodes)
    {
        List<ITreeNode> nodes = selectedNodes.ToList();
        IPropertyProvider selectedItem = nodes.Count == 1 ? nodes[0].SelectedItem : null;
        _setBaseLine(selectedItem);
    }

    /// <summary>
    /// A null or non-primary item ends the mode. Re-selecting the current base does nothing. A new
    /// base refreshes the cached edges, the test location and the preview.
    /// </summary>
    private void _setBaseLine(IPropertyProvider baseLine)
    {
        if (baseLine == null || !SelectionRules.IsPrimaryItemOfList(baseLine))
        {
            ExitDrawing();
            return;
        }

        if (_baseLine != baseLine)
        {
            _baseLine = baseLine;

            if (baseLine is IStrokeStyleProvider strokeStyleProvider)
                _baseLineSegments = GeometryExtensions5.GetEdges(strokeStyleProvider.GetStrokeStyle());
            else if (baseLine is IStyledItem styledItem)
                _baseLineSegments = GeometryExtensions4.GetEdges(styledItem.GetStyle());

            _setBaseLineTestLocation();
            _drawPreview();
        }
    }

    private void _updatePreview()
    {
        _setBaseLineTestLocation();
        _drawPreview();
    }

    /// <summary>
    /// Both points are cleared first, so a missing location or an empty edge list leaves no offset.
    /// The location is projected onto every edge, and the nearest projection decides one of three
    /// cases: at the edge's start vertex, at its end vertex, or inside the edge.
    /// </summary>
    private void _setBaseLineTestLocation()
    {
        _baseLineTestPoint = null;
        _offsetPoint = null;

        if (GetCurrentLocation() != null)
        {
            Point2D location = GeometryHelper.To2D(GetCurrentLocation().GetFirst());
            int closestIndex = -1;
            Point2D closestPoint = Point2D.Zero();
            double closestDistance = double.MaxValue;

            // Strict comparison keeps the earliest edge on ties.
            for (int i = 0; i < _baseLineSegments.Count; i++)
            {
                Point2D projected = GeometryExtensions3.ProjectPoint(GeometryExtensions3.ProjectTo2D(_baseLineSegments[i]), location, true);
                double distance = GeometryHelper.Distance(projected, location);
                if (distance < closestDistance)
                {
                    closestIndex = i;
                    closestPoint = projected;
                    closestDistance = distance;
                }
            }

            // The index stays -1 only when there are no edges.
            if (closestIndex != -1)
            {
                LineSegment segment = _baseLineSegments[closestIndex];
                PointPair2 segment2D = GeometryExtensions3.ProjectTo2D(segment);

                // Nearest at a start vertex. For the first vertex of an open line there is no
                // previous edge, so the offset runs along the first edge's right normal. Elsewhere
                // the corner rule is used with the previous edge, which wraps to the last edge for
                // index 0 on a polygon.
                if (closestPoint == segment2D.Start)
                {
                    _baseLineTestPoint = segment.start;

                    if (closestIndex == 0 && _baseLine is IStyledItem)
                    {
                        UnitVector2 normal = segment2D.Bearing().Right;
                        double projection = VectorMath.Dot(GeometryHelper.Difference(segment2D.Start, location), normal);
                        // A negative projection on the right normal means the location is on the
                        // left.
                        _baseLineOffsetOnLeft = projection < 0d;
                        _offsetPoint = segment2D.Start + VectorMath.Scale(normal, projection);
                        return;
                    }

                    LineSegment previous = closestIndex == 0
                        ? _baseLineSegments.Last()
                        : _baseLineSegments[closestIndex - 1];

                    (Point2D Point, bool OnLeft) corner = _getCornerOffset(GeometryExtensions3.ProjectTo2D(previous).Start,
                        segment2D.Start, segment2D.End, location);
                    _offsetPoint = corner.Point;
                    _baseLineOffsetOnLeft = corner.OnLeft;
                    return;
                }

                // Mirror of the start case. The last vertex of an open line uses a perpendicular
                // offset, and other vertices use the corner rule with the next edge, which wraps
                // to the first edge on a polygon.
                if (closestPoint == segment2D.End)
                {
                    _baseLineTestPoint = segment.end;

                    if (closestIndex == _baseLineSegments.Count - 1 && _baseLine is IStyledItem)
                    {
                        UnitVector2 normal = segment2D.Bearing().Right;
                        double projection = VectorMath.Dot(GeometryHelper.Difference(segment2D.End, location), normal);
                        _baseLineOffsetOnLeft = projection < 0d;
                        _offsetPoint = segment2D.End + VectorMath.Scale(normal, projection);
                        return;
                    }

                    LineSegment next = closestIndex == _baseLineSegments.Count - 1
                        ? _baseLineSegments.First()
                        : _baseLineSegments[closestIndex + 1];

                    PointPair2 next2D = GeometryExtensions3.ProjectTo2D(next);
                    (Point2D Point, bool OnLeft) corner = _getCornerOffset(segment2D.Start, segment2D.End, next2D.End, location);
                    _offsetPoint = corner.Point;
                    _baseLineOffsetOnLeft = corner.OnLeft;
                    return;
                }

                // Inside an edge, Z is interpolated by the 2D ratio. Example: edge (0,0,10) to
                // (10,0,20) with closest point (4,0) gives ratio 0.4 and z 14.
                double ratio = GeometryHelper.Distance(segment2D.Start, closestPoint) / segment2D.Length();
                double z = segment.start.Z + ratio * (segment.end.Z - segment.start.Z);
                _baseLineTestPoint = GeometryHelper.To3D(closestPoint, z);

                UnitVector2 bearing = segment2D.Bearing();
                Vector2D toLocation = GeometryHelper.Difference(closestPoint, location);
                // The side comes from the cross-product sign of the edge bearing and the vector to
                // the location. A positive sign means left, and here the offset point is the
                // location itself.
                double side = VectorMath.Cross(bearing, toLocation);
                _baseLineOffsetOnLeft = side > 0d;
                _offsetPoint = location;
            }
        }
    }

    /// <summary>
    /// Offsets are computed before taking the lock, and clearing and redrawing happen inside it.
    /// Drawing under the payload lock keeps other holders of that lock from seeing a half-drawn
    /// preview.
    /// </summary>
    private void _drawPreview()
    {
        Tuple<List<ItemSequence>, List<ItemList>> offsets = _calculateOffsets(true);

        lock (_lockSource.GetPayload())
        {
            _clearPreview();

            Color color = _drawingStyle.TemporaryLineSegmentColor;

            // The connector runs from the base point up or down to the offset elevation, then
            // across to the offset point. Its elevation is NaN when there are no offset edges.
            if (_offsetPoint.HasValue && _baseLineTestPoint.HasValue)
            {
                double elevation = _getOffsetElevation(_offsetPoint.Value, offsets.Item2, offsets.Item1);
                Vector32 offsetPoint = GeometryHelper.To3D(_offsetPoint.Value, elevation);
                Vector32 basePoint = _baseLineTestPoint.Value;
                Vector32 raisedBasePoint = new Vector32(basePoint.X, basePoint.Y, elevation);
                ItemList connector = new ItemList(new List<Vector32> { basePoint, raisedBasePoint, offsetPoint });

                _connectorLine = _drawingFactory.CreateLine(connector, true, color, LineThickness.Normal, false);
                // The connector is locked in the drawing layer.
                _drawingLayer.SetLocked(_connectorLine, true);
            }

            foreach (ItemSequence sequence in offsets.Item1)
            {
                // Sequences are closed into rings before drawing. Open lines are drawn as they
                // are.
                IActiveSelectionView line = _drawingFactory.CreateLine(GeometryExtensions5.ToClosedRing(sequence), true, color, LineThickness.Normal, false);
                _offsetPreviewLines.Add(line);
            }

            foreach (ItemList offsetLine in offsets.Item2)
            {
                IActiveSelectionView line = _drawingFactory.CreateLine(offsetLine, true, color, LineThickness.Normal, false);
                _offsetPreviewLines.Add(line);
            }
        }
    }
}
