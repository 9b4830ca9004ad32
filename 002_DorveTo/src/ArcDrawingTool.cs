/*
 * Runs an interactive three-click tool that draws a survey-line arc: the first click fixes the
 * start point, the second fixes the end point, and the third fixes the bulge. The state field
 * decides which of these steps PublishCurrentSelection runs. Between clicks, each non-null value
 * from GetItemIdChanges either moves the end point or recomputes the arc from the cursor, and
 * UpdateGraphics redraws the temporary chord, arc and markers to match the step. Setting the end
 * point builds snap candidates that UpdateArc uses to pull the arc's center onto a nearby circle.
 * The final click samples the arc, adds one item to itemCollection and returns to the first step.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class ArcDrawingTool : SurveyMapViewModelBase
{
    private readonly IConverterFactory converterFactory;
    private readonly DrawingStyle drawingStyle;
    private readonly IDrawingFactory drawingFactory;
    private readonly EdgeColorizer edgeColorizer;
    private readonly ISelectionState selectionState;
    private readonly GraphicsLayer graphicsLayer;
    private readonly IStyleWriter styleWriter;
    private readonly IObservableList observableList;
    /// <summary>
    /// Shared snapping switch: IsSnappingEnabled reads it outside the arc-point step, and
    /// DisposeCoreAsync writes it.
    /// </summary>
    private readonly IDirtyState snappingState;
    /// <summary>
    /// Taken from serviceLocator.GetMapper() rather than from a constructor argument; it is cleared
    /// when a start point is set and receives the finished arc item.
    /// </summary>
    private readonly IItemCollection3 itemCollection;
    /// <summary>
    /// Supplies the coordinate stored for each arc sample that has no anchor in CompleteArc, and is
    /// disposed in ResetDrawingState.
    /// </summary>
    private readonly IMeasurementSource measurementSource;

    /// <summary>
    /// Start and end stay NaN until the first click sets them; later resets leave the old values in
    /// place until the next click overwrites them.
    /// </summary>
    private Vector32 startPoint;
    private Vector32 endPoint;
    /// <summary>
    /// The second part of the current location at the start and end clicks. It may be null. It
    /// feeds GetDirections, and in CompleteArc it receives an inserted point when its options are
    /// ColorScheme.Point.
    /// </summary>
    private ExportPipeline startAnchor;
    private ExportPipeline endAnchor;
    /// <summary>
    /// Midpoint of the chord, recomputed whenever the end point moves; UpdateArc builds the
    /// perpendicular bisector through it.
    /// </summary>
    private Vector32 midPoint;
    private Vector32 arcPoint;
    /// <summary>
    /// Circle for the current arc, either the circumcircle through start, apex and end or a snapped
    /// candidate's circle. When it has no value, no arc is drawn and CompleteArc adds nothing.
    /// </summary>
    private FrameSample? arc;
    /// <summary>
    /// True when the cursor lies on the negative side of the bisector direction. It is passed to
    /// arc sampling and must match a candidate's orientation before that candidate can snap.
    /// </summary>
    private bool reversed;

    private ArcSurveyLineState state;

    /// <summary>
    /// Handles to the temporary graphics; each is null while not shown, so the update code creates
    /// it anew on the next draw.
    /// </summary>
    private IActiveSelectionView chordLine;
    private IActiveSelectionView arcLine;
    private IPlottedItem startMarker;
    private IPlottedItem endMarker;

    /// <summary>
    /// Candidate the current arc snapped to; its flags turn the arc or a marker green. It is null
    /// when nothing snapped.
    /// </summary>
    private SnapCandidate snappedCandidate;

    /// <summary>
    /// Directions of the segments meeting the anchored start and end vertices, used to build
    /// tangent-circle candidates.
    /// </summary>
    private readonly List<UnitVector2> startDirections = new List<UnitVector2>();
    private readonly List<UnitVector2> endDirections = new List<UnitVector2>();
    private readonly List<SnapCandidate> candidates = new List<SnapCandidate>();

    public ArcDrawingTool(IServiceLocator serviceLocator,
        IConverterFactory converterFactory,
        DrawingStyle drawingStyle,
        IDrawingFactory drawingFactory,
        EdgeColorizer edgeColorizer,
        ISelectionState selectionState,
        GraphicsLayer graphicsLayer,
        IStyleWriter styleWriter,
        IObservableList observableList,
        IDirtyState snappingState,
        IPagedSource pagedSource) : base(serviceLocator)
    {
        this.converterFactory = converterFactory;
        this.drawingStyle = drawingStyle;
        this.drawingFactory = drawingFactory;
        this.edgeColorizer = edgeColorizer;
        this.selectionState = selectionState;
        this.graphicsLayer = graphicsLayer;
        this.styleWriter = styleWriter;
        this.observableList = observableList;
        this.snappingState = snappingState;
        this.itemCollection = serviceLocator.GetMapper();

        this.startPoint = Vector32.GetNaN();
        this.endPoint = Vector32.GetNaN();
        this.startAnchor = null;
        this.endAnchor = null;
        this.arc = null;
        this.midPoint = Vector32.GetNaN();
        this.arcPoint = Vector32.GetNaN();

        this.state = ArcSurveyLineState.SettingStartPoint;

        // The null first argument and the 100 are passed through as given; the returned source may
        // be null, which ResetDrawingState tolerates.
        this.measurementSource = pagedSource.GetItemAt(null, 100);

        subscriptions.Add(new ObservableSubscription<Vector32?>(GetItemIdChanges(), o =>
        {
            if (!o.HasValue)
                return;

            // While the end point is being chosen, the end and midpoint follow the cursor so the
            // chord preview stretches with it.
            if (state == ArcSurveyLineState.SettingEndPoint)
            {
                endPoint = GetCurrentLocation().GetFirst();
                midPoint = GeometryHelper.Midpoint(startPoint, endPoint);
            }
            else if (state == ArcSurveyLineState.SettingArcPoint)
            {
                // While the bulge is being chosen, the arc and any snap are recomputed from the
                // cursor position.
                UpdateArc();
            }

            // Redraws in every state; in the start-point state this only removes leftover
            // graphics.
            UpdateGraphics();
        }));
    }

    protected override bool IsGroupingEnabled() => false;

    protected override bool ShouldClearSelection() => false;

    protected override bool CanPublishSelection() => false;

    protected override bool GetInitialSelection() => false;

    protected override bool CanUpdateSelectionGroup() => false;

    protected override bool IsSnappingEnabled()
    {
        // Snapping is held off while choosing the bulge so the click is read as the arc
        // point.
        if (state == ArcSurveyLineState.SettingArcPoint)
            return false;

        // In the start and end steps the tool follows the shared snapping switch.
        return snappingState.IsSnappingEnabled();
    }

    protected override bool GetDefaultInputState() => true;

    protected override bool GetCurrentInputState() => false;

    protected override bool CanCopyLabels() => true;

    protected override void OnListeningStarted()
    {
    }

    /// <summary>
    /// Removes every temporary graphic and disposes measurementSource; the null-conditional call
    /// covers a null from GetItemAt.
    /// </summary>
    protected override void ResetDrawingState()
    {
        RemoveAllGraphics();
        measurementSource?.Dispose();
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.Drawing;
    }

    /// <summary>
    /// Leaving drawing mode part way through discards the unfinished arc; before any click there is
    /// nothing to discard. An unknown state throws.
    /// </summary>
    protected override void OnExitDrawingMode()
    {
        switch (state)
        {
            case ArcSurveyLineState.SettingEndPoint:
                ResetState();
                return;
            case ArcSurveyLineState.SettingArcPoint:
                ResetState();
                return;
            case ArcSurveyLineState.SettingStartPoint:
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.ArcDrawing;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.SurveyLine;
    }

    /// <summary>
    /// Steps back one stage. From the arc step it returns to choosing the end point and keeps the
    /// start point. From the end step it drops the start point. At the first step it does nothing.
    /// </summary>
    protected override Task LoadCoreAsync()
    {
        switch (state)
        {
            case ArcSurveyLineState.SettingStartPoint:
                break;
            case ArcSurveyLineState.SettingEndPoint:
                ResetState();
                break;
            case ArcSurveyLineState.SettingArcPoint:
                state = ArcSurveyLineState.SettingEndPoint;
                UpdateGraphics();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The base runs first, then the click is routed by state; each handler re-checks the state and
    /// ignores the click when there is no current location.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();

        switch (state)
        {
            case ArcSurveyLineState.SettingStartPoint:
                SetStartPoint();
                break;
            case ArcSurveyLineState.SettingEndPoint:
                SetEndPoint();
                break;
            case ArcSurveyLineState.SettingArcPoint:
                CompleteArc();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override Task DisposeCoreAsync()
    {
        // Flips the snapping switch instead of clearing it, so two disposals leave it as it was.
        snappingState.SetSnappingEnabled(!snappingState.IsSnappingEnabled());
        RefreshLocation();

        return base.DisposeCoreAsync();
    }

    /// <summary>
    /// Returns to the first step and drops directions, candidates and snap. UpdateGraphics then
    /// runs in the start state and removes all temporary graphics.
    /// </summary>
    private void ResetState()
    {
        state = ArcSurveyLineState.SettingStartPoint;
        SetDrawingMode(BreaklineStatus.Inactive);
        startDirections.Clear();
        endDirections.Clear();
        candidates.Clear();
        snappedCandidate = null;
        UpdateGraphics();
    }

    private void SetStartPoint()
    {
        if (state != ArcSurveyLineState.SettingStartPoint || GetCurrentLocation() == null)
            return;

        // A new arc begins with an empty itemCollection, so after CompleteArc it holds only that
        // arc.
        itemCollection.Clear();

        startPoint = GetCurrentLocation().GetFirst();
        startAnchor = GetCurrentLocation()?.GetSecond();
        startDirections.Clear();
        // Directions come from the anchor under the cursor; they are empty unless it is a vertex
        // of a styled item.
        startDirections.AddRange(GetDirections(GetCurrentLocation().GetSecond()));

        state = ArcSurveyLineState.SettingEndPoint;
        SetDrawingMode(BreaklineStatus.Active);

        // The end point is seeded with the start point, so the chord begins at zero length and the
        // midpoint equals the start until the cursor moves.
        endPoint = GetCurrentLocation().GetFirst();
        midPoint = GeometryHelper.Midpoint(startPoint, endPoint);

        UpdateGraphics();
    }

    private void SetEndPoint()
    {
        // A click at exactly the start location is ignored, so the chord never has zero length
        // when the arc step begins.
        if (state != ArcSurveyLineState.SettingEndPoint ||
            GetCurrentLocation() == null ||
            startPoint == GetCurrentLocation().GetFirst())
            return;

        endPoint = GetCurrentLocation().GetFirst();
        endAnchor = GetCurrentLocation()?.GetSecond();
        endDirections.Clear();
        endDirections.AddRange(GetDirections(GetCurrentLocation().GetSecond()));

        // Built after both direction lists are filled and before UpdateArc, so the first arc
        // preview can already snap.
        BuildSnapCandidates();

        state = ArcSurveyLineState.SettingArcPoint;
        SetDrawingMode(BreaklineStatus.Active);

        UpdateArc();
        UpdateGraphics();
    }

    /// <summary>
    /// Without a valid circle the click still resets the tool, and nothing is added.
    /// </summary>
    private void CompleteArc()
    {
        if (state != ArcSurveyLineState.SettingArcPoint || GetCurrentLocation() == null)
            return;

        if (arc.HasValue)
        {
            IStyledItem arcItem;

            using (observableList.DeferChanges())
            {
                // Uses the same sampling call and arguments as the preview, so the stored points
                // follow the arc that was shown.
                ItemList samples = ArcGeometry.SampleArcWithElevation(arc.Value, startPoint, endPoint, reversed, 60);
                var points = new List<Vector32>();

                // Endpoints that have an anchor keep the sampled coordinate, and the anchor gets
                // the exact start or end point when its options are ColorScheme.Point. Every other
                // sample, including an endpoint with no anchor, takes its coordinate from
                // measurementSource at the 2D position.
                for (int i = 0; i < samples.Count; i++)
                {
                    if (i == 0 && startAnchor != null)
                    {
                        points.Add(samples[i]);

                        if (startAnchor.GetOptions() == ColorScheme.Point)
                            startAnchor.GetWriter().Accept(new ItemInsertionVisitor(styleWriter, startPoint));
                    }
                    else if (i == samples.Count - 1 && endAnchor != null)
                    {
                        points.Add(samples[i]);

                        if (endAnchor.GetOptions() == ColorScheme.Point)
                            endAnchor.GetWriter().Accept(new ItemInsertionVisitor(styleWriter, endPoint));
                    }
                    else
                    {
                        points.Add(measurementSource.GetCoordinateWithValue(GeometryHelper.ToPoint2D(samples[i])));
                    }
                }

                // The point list goes through MakeValidRing before the item is created, still
                // inside the DeferChanges scope.
                arcItem = converterFactory.CreateFromHpu(GeometryExtensions4.MakeValidRing(points));
            }

            // The item is added after the DeferChanges scope has closed.
            itemCollection.AddRange(new IPropertyProvider[] { arcItem });
        }

        ResetState();
    }

    private void RemoveAllGraphics()
    {
        RemoveArcGraphics();
        RemoveChordGraphics();
        RemoveMarkers();
    }

    /// <summary>
    /// Each remove hands the handle to graphicsLayer.Visit and nulls it, so the next update creates
    /// a fresh graphic instead of editing a removed one.
    /// </summary>
    private void RemoveArcGraphics()
    {
        if (arcLine != null)
        {
            graphicsLayer.Visit(arcLine);
            arcLine = null;
        }

        // Clearing the snap here also returns the markers to the vertex color on their next
        // redraw.
        snappedCandidate = null;
    }

    private void RemoveChordGraphics()
    {
        if (chordLine != null)
        {
            graphicsLayer.Visit(chordLine);
            chordLine = null;
        }
    }

    private void RemoveMarkers()
    {
        if (startMarker != null)
        {
            graphicsLayer.Visit(startMarker);
            startMarker = null;
        }

        if (endMarker != null)
        {
            graphicsLayer.Visit(endMarker);
            endMarker = null;
        }
    }

    /// <summary>
    /// Chooses which graphics exist for the current step. The start step shows none, the end step
    /// shows the chord and markers, and the arc step shows the arc and markers. The local functions
    /// create a graphic on first use and then update it in place.
    /// </summary>
    private void UpdateGraphics()
    {
        Color lineColor = drawingStyle.TemporaryLineSegmentColor;
        Color vertexColor = drawingStyle.TemporaryVertexColor;

        switch (state)
        {
            case ArcSurveyLineState.SettingStartPoint:
                RemoveArcGraphics();
                RemoveChordGraphics();
                RemoveMarkers();
                return;
            case ArcSurveyLineState.SettingEndPoint:
                RemoveArcGraphics();
                UpdateChord();
                UpdateMarkers();
                return;
            case ArcSurveyLineState.SettingArcPoint:
                RemoveChordGraphics();
                UpdateArcGraphics();
                UpdateMarkers();
                return;
            default:
                throw new ArgumentOutOfRangeException();
        }

        void UpdateArcGraphics()
        {
            if (!arc.HasValue)
                return;

            // The first and last samples are kept as they are, so the preview meets the exact
            // start and end points. Interior samples are replaced by what
            // selectionState.FindSelectedItem returns for their 2D position.
            ItemList samples = ArcGeometry.SampleArcWithElevation(arc.Value, startPoint, endPoint, reversed, 60);
            var points = new List<Vector32> { samples[0] };

            for (int i = 1; i < samples.Count - 1; i++)
                points.Add(selectionState.FindSelectedItem(GeometryHelper.ToPoint2D(samples[i])));

            points.Add(samples[samples.Count - 1]);

            ItemList path = GeometryExtensions4.MakeValidRing(points);
            // The arc turns green only when the snapped candidate came from the half circle on the
            // chord.
            Color color = (snappedCandidate?.IsCenterSnap() ?? false) ? Colors.Green : lineColor;

            if (arcLine == null)
            {
                arcLine = drawingFactory.CreateLine(path, true, color, LineThickness.Normal, false);
                return;
            }

            edgeColorizer.SetBoundaryPoints(arcLine, path);
            edgeColorizer.SetBoundaryColor(arcLine, color);
        }

        void UpdateChord()
        {
            var path = new ItemList(new Vector32[] { startPoint, endPoint });

            if (chordLine == null)
            {
                chordLine = drawingFactory.CreateLine(path, true, lineColor, LineThickness.Normal, false);
                return;
            }

            edgeColorizer.SetBoundaryPoints(chordLine, path);
        }

        void UpdateMarkers()
        {
            // A marker turns green when the snapped circle came from that endpoint's segment
            // directions. A merged candidate can light both markers and the arc at once.
            Color startColor = (snappedCandidate?.IsStartSnap() ?? false) ? Colors.Green : vertexColor;

            if (startMarker == null)
            {
                startMarker = drawingFactory.CreatePoint(startPoint, true, startColor, ColorValue.Circle, PointSymbolSize.Small, false);
            }
            else
            {
                edgeColorizer.SetMarkerPosition(startMarker, startPoint);
                edgeColorizer.SetMarkerColor(startMarker, startColor);
            }

            Color endColor = (snappedCandidate?.IsEndSnap() ?? false) ? Colors.Green : vertexColor;

            if (endMarker == null)
            {
                endMarker = drawingFactory.CreatePoint(endPoint, true, endColor, ColorValue.Circle, PointSymbolSize.Small, false);
                return;
            }

            edgeColorizer.SetMarkerPosition(endMarker, endPoint);
            edgeColorizer.SetMarkerColor(endMarker, endColor);
        }
    }

    /// <summary>
    /// Projects the cursor onto the perpendicular bisector of the chord to get the apex, then fits
    /// the circle through start, apex and end. For example, with start (0,0) and end (4,0) the
    /// midpoint is (2,0), the half chord is (2,0) and the bisector direction is (0,−2). A cursor
    /// with negative y gives a positive offset and reversed false, and a cursor with positive y
    /// gives reversed true.
    /// </summary>
    private void UpdateArc()
    {
        Point2D mid = GeometryHelper.ToPoint2D(midPoint);
        Point2D start = GeometryHelper.ToPoint2D(startPoint);
        Point2D end = GeometryHelper.ToPoint2D(endPoint);

        Vector2D chord = GeometryHelper.VectorBetween(start, mid);
        var bisector = new PlanePoint(mid, new Vector2D(chord.GetScaleY(), -chord.GetScaleX()));

        Point2D cursor = GeometryHelper.ToPoint2D(GetCurrentLocation().GetFirst());
        double offset = VectorMath.Dot(GeometryHelper.VectorBetween(bisector.Origin, cursor), bisector.Direction);
        Point2D apex = bisector.Origin + VectorMath.Scale(bisector.Direction, offset);

        // The apex height is the mean of the start and end heights.
        arcPoint = GeometryHelper.ToVector32(apex, (startPoint.Z + endPoint.Z) / 2d);
        reversed = offset < 0d;
        arc = ArcGeometry.CircumCircle(start, apex, end);
        // The snap is cleared on every update, so it only holds while the cursor stays near a
        // candidate.
        snappedCandidate = null;

        // Snapping is skipped while GetIsCtrlHeld is true.
        if (!arc.HasValue || GetIsCtrlHeld())
            return;

        // Chooses the candidate whose circle center lies closest to the fitted center, counting
        // only candidates on the same side of the chord. The limit for each is 0.1 times that
        // candidate's GetElevation(). For example, if GetElevation() is 5, a center 0.3 away snaps
        // and one 0.6 away does not. On equal distances the earlier candidate wins because the
        // test is strict.
        Point2D center = arc.Value.GetFrame();
        double bestDistance = double.MaxValue;
        SnapCandidate best = null;

        foreach (SnapCandidate candidate in candidates)
        {
            if (candidate.GetReversed() != reversed)
                continue;

            double tolerance = candidate.GetSnap().GetElevation() * 0.1;
            double distance = GeometryHelper.Distance(center, candidate.GetSnap().GetFrame());

            if (distance < tolerance && distance < bestDistance)
            {
                best = candidate;
                bestDistance = distance;
            }
        }

        if (best != null)
        {
            // When a snap is found, the fitted circle is replaced by the candidate's circle, and
            // that circle is what gets drawn and stored.
            arc = best.GetSnap();
            snappedCandidate = best;
        }
    }

    /// <summary>
    /// Gives directions only for an anchor whose options are ColorScheme.Vertex and whose writer is
    /// an IStyledItem. The item's points are scanned for ones equal to the anchor's source. For
    /// each match, Direction is taken for the (previous, current) pair and the (next, current) pair
    /// where those neighbours exist. Null results are skipped, and a point that matches more than
    /// once adds directions for each match.
    /// </summary>
    private List<UnitVector2> GetDirections(ExportPipeline anchor)
    {
        var directions = new List<UnitVector2>();

        if (anchor == null || anchor.GetOptions() != ColorScheme.Vertex)
            return directions;

        var item = anchor.GetWriter() as IStyledItem;
        if (item == null)
            return directions;

        ItemList points = item.GetStyle();

        for (int i = 0; i < points.Count; i++)
        {
            Vector32 point = points[i];
            if (point != anchor.GetSource())
                continue;

            Point2D current = GeometryHelper.ToPoint2D(point);

            if (i > 0)
            {
                Point2D previous = GeometryHelper.ToPoint2D(points[i - 1]);
                UnitVector2? direction = GeometryHelper.Direction(previous, current);
                if (direction.HasValue)
                    directions.Add(direction.Value);
            }

            if (i < points.Count - 1)
            {
                Point2D next = GeometryHelper.ToPoint2D(points[i + 1]);
                UnitVector2? direction = GeometryHelper.Direction(next, current);
                if (direction.HasValue)
                    directions.Add(direction.Value);
            }
        }

        return directions;
    }

    /// <summary>
    /// Rounds to three decimals so that circle centers differing only by tiny amounts share one
    /// key; for example, x values of 1.0002 and 0.9998 both become 1.
    /// </summary>
    private static Point2D RoundPoint(Point2D point)
    {
        return new Point2D(Math.Round(point.X, 3), Math.Round(point.Y, 3));
    }

    /// <summary>
    /// Tangent circles through the opposite endpoint come from each start and end direction. Each
    /// one's side is set by the sign of its cross product with the full start-to-end chord. A
    /// circle centered on the midpoint that passes through the start is added in both orientations,
    /// so the center snap works on either side.
    /// </summary>
    private void BuildSnapCandidates()
    {
        Point2D start = GeometryHelper.ToPoint2D(startPoint);
        Point2D end = GeometryHelper.ToPoint2D(endPoint);
        Point2D mid = GeometryHelper.ToPoint2D(midPoint);
        Vector2D chord = GeometryHelper.VectorBetween(start, end);

        candidates.Clear();

        foreach (UnitVector2 direction in startDirections)
        {
            FrameSample? circle = ArcGeometry.TangentCircle(new PlanePoint(start, direction), end);
            if (circle.HasValue)
            {
                bool isReversed = VectorMath.Cross(direction, chord) < 0d;
                AddCandidate(circle.Value, isReversed, true, false, false);
            }
        }

        foreach (UnitVector2 direction in endDirections)
        {
            FrameSample? circle = ArcGeometry.TangentCircle(new PlanePoint(end, direction), start);
            if (circle.HasValue)
            {
                bool isReversed = VectorMath.Cross(direction, chord) < 0d;
                AddCandidate(circle.Value, isReversed, false, true, false);
            }
        }

        var halfCircle = new FrameSample(mid, GeometryHelper.Distance(mid, start));
        AddCandidate(halfCircle, true, false, false, true);
        AddCandidate(halfCircle, false, false, false, true);
    }

    /// <summary>
    /// Candidates with the same rounded center and the same orientation merge into one. The first
    /// circle and key are kept and the snap flags are combined with OR, so a start tangent circle
    /// that coincides with the half circle is flagged as both. The merged entry moves to the end of
    /// the list.
    /// </summary>
    private void AddCandidate(FrameSample circle, bool isReversed, bool isStartSnap, bool isEndSnap, bool isCenterSnap)
    {
        Point2D key = RoundPoint(circle.GetFrame());
        int index = -1;

        for (int i = 0; i < candidates.Count; i++)
        {
            SnapCandidate candidate = candidates[i];
            if (candidate.GetKey() == key && candidate.GetReversed() == isReversed)
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            candidates.Add(new SnapCandidate(circle, isReversed, isStartSnap, isEndSnap, isCenterSnap, key));
            return;
        }

        SnapCandidate existing = candidates[index];
        var merged = new SnapCandidate(existing.GetSnap(),
            existing.GetReversed(),
            isStartSnap || existing.IsStartSnap(),
            isEndSnap || existing.IsEndSnap(),
            isCenterSnap || existing.IsCenterSnap(),
            existing.GetKey());

        candidates.RemoveAt(index);
        candidates.Add(merged);
    }

    /// <summary>
    /// Immutable record of one snap circle: its orientation, which sources produced it, and its
    /// rounded center used for merging.
    /// </summary>
    private sealed class SnapCandidate
    {
        private readonly Point2D key;
        private readonly FrameSample snap;
        private readonly bool reversed;
        private readonly bool isStartSnap;
        private readonly bool isEndSnap;
        private readonly bool isCenterSnap;

        public SnapCandidate(FrameSample snap, bool reversed, bool isStartSnap, bool isEndSnap, bool isCenterSnap, Point2D key)
        {
            this.snap = snap;
            this.reversed = reversed;
            this.isStartSnap = isStartSnap;
            this.isEndSnap = isEndSnap;
            this.isCenterSnap = isCenterSnap;
            this.key = key;
        }

        public Point2D GetKey()
        {
            return key;
        }

        public FrameSample GetSnap()
        {
            return snap;
        }

        public bool GetReversed()
        {
            return reversed;
        }

        public bool IsStartSnap()
        {
            return isStartSnap;
        }

        public bool IsEndSnap()
        {
            return isEndSnap;
        }

        public bool IsCenterSnap()
        {
            return isCenterSnap;
        }
    }
}
