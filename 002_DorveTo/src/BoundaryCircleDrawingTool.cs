/*
 * Draws a boundary as a circle in two clicks and keeps a live preview on the map while the second
 * point is chosen. The first click stores startPoint and turns drawing mode on. The second click
 * takes the snapped cursor position, builds a ring of 60 vertices, converts it into a boundary
 * item, adds it to itemCollection and clears startPoint. UpdatePreview runs after each click and
 * whenever the subscribed observable emits. It redraws the circle outline and, when line snapping
 * is on, a radius line with its length label. startPoint is the state that every step checks to
 * tell whether a circle is in progress.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Observable;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class BoundaryCircleDrawingTool : SurveyMapViewModelBase
{
    private readonly ElevationGrid2 elevationGrid;
    private readonly IUnitSettings2 unitSettings;
    private readonly ISnapCalculator snapCalculator;
    private readonly DrawingStyle drawingStyle;
    private readonly EdgeColorizer edgeColorizer;
    private readonly ISelectionState selectionState;
    private readonly ILineDrawingState lineDrawingState;
    private readonly IDirtyState snappingState;
    private readonly IConverterFactory converterFactory;
    private readonly IDrawingFactory drawingFactory;
    private readonly GraphicsLayer graphicsLayer;
    private readonly IItemCollection3 itemCollection;
    private readonly IMeasurementSource measurementSource;
    /// <summary>
    /// Preview handles: each is null while nothing of that kind is shown, is created on first need
    /// and is then updated in place by UpdatePreview.
    /// </summary>
    private IActiveSelectionView circlePreview;
    private IActiveSelectionView radiusLine;
    private ChildItem radiusLabel;
    /// <summary>
    /// Null means no circle is in progress; the first click sets it, and finishing, leaving drawing
    /// mode or LoadCoreAsync clears it.
    /// </summary>
    private Vector32? startPoint;

    public BoundaryCircleDrawingTool(
        IServiceLocator serviceLocator,
        ElevationGrid2 elevationGrid,
        IUnitSettings2 unitSettings,
        ISnapCalculator snapCalculator,
        IConverterFactory converterFactory,
        DrawingStyle drawingStyle,
        EdgeColorizer edgeColorizer,
        ISelectionState selectionState,
        ILineDrawingState lineDrawingState,
        IDirtyState snappingState,
        IPagedSource pagedSource)
        : base(serviceLocator)
    {
        this.elevationGrid = elevationGrid;
        this.unitSettings = unitSettings;
        this.snapCalculator = snapCalculator;
        this.drawingStyle = drawingStyle;
        this.edgeColorizer = edgeColorizer;
        this.selectionState = selectionState;
        this.lineDrawingState = lineDrawingState;
        this.snappingState = snappingState;
        this.converterFactory = converterFactory;
        drawingFactory = serviceLocator.GetValidator();
        graphicsLayer = serviceLocator.GetBuilder();
        itemCollection = serviceLocator.GetMapper();
        // Used only for the vertices of the committed circle, since BuildCircle is called with
        // useMeasurement true only from PublishCurrentSelection.
        measurementSource = pagedSource.GetItemAt(null, 100);
        // Re-running UpdatePreview on each emitted value is what makes the preview follow the
        // cursor.
        subscriptions.Add(new ObservableSubscription<Vector32?>(GetItemIdChanges(), o => UpdatePreview()));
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
        return false;
    }

    protected override bool GetInitialSelection()
    {
        return false;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return false;
    }

    protected override bool IsSnappingEnabled()
    {
        return snappingState.IsSnappingEnabled();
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
    /// Leaves drawing mode as a cancel does: with no start point, UpdatePreview takes the circle
    /// preview, the radius line and its label off the layer.
    /// </summary>
    protected override void ResetDrawingState()
    {
        OnExitDrawingMode();
        measurementSource?.Dispose();
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.Boundary;
    }

    protected override void OnExitDrawingMode()
    {
        startPoint = null;
        SetDrawingMode(BreaklineStatus.None);
        UpdatePreview();
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.CircleDrawing;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.Boundary;
    }

    protected override Task LoadCoreAsync()
    {
        // A half-drawn circle is dropped on load; with no start point there is nothing to reset.
        if (startPoint.HasValue)
        {
            startPoint = null;
            SetDrawingMode(BreaklineStatus.None);
            UpdatePreview();
        }
        return Task.CompletedTask;
    }

    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();
        if (!startPoint.HasValue)
        {
            // The start point is the raw location, not a snapped one; when there is no current
            // location it stays null, so the next click starts a circle again.
            startPoint = GetCurrentLocation()?.GetFirst();
            SetDrawingMode(BreaklineStatus.Active);
            itemCollection.AddRange(Array.Empty<IPropertyProvider>());
        }
        else
        {
            // When no location can be found, the second click changes nothing and startPoint is
            // kept, so the user can click again.
            Vector32? location = GetSnappedLocation();
            if (location.HasValue)
            {
                // true takes vertex coordinates from measurementSource, whereas the preview
                // resolves them through selectionState.
                ItemSequence circle = BuildCircle(location, true);
                if (circle != null)
                {
                    IStrokeStyleProvider boundary = converterFactory.CreateFromMde(circle);
                    itemCollection.AddRange(new IPropertyProvider[] { boundary });
                }
                startPoint = null;
                SetDrawingMode(BreaklineStatus.None);
            }
        }
        // Runs after both clicks, so the preview appears or disappears at once instead of waiting
        // for the next observable change.
        UpdatePreview();
    }

    protected override Task DisposeCoreAsync()
    {
        // This toggles the geometry-snapping switch rather than clearing it.
        snappingState.SetSnappingEnabled(!snappingState.IsSnappingEnabled());
        RefreshLocation();
        return base.DisposeCoreAsync();
    }

    private ItemSequence BuildCircle(Vector32? location, bool useMeasurement)
    {
        ItemSequence circle = null;
        if (startPoint.HasValue && location.HasValue)
        {
            Point2D center;
            Point2D edge;
            // With the grid enabled, the start point is the center and the cursor lies on the
            // edge: start (0,0) and cursor (10,0) give radius 10. Otherwise the two points are the
            // ends of a diameter: the same points give center (5,0) and radius 5, and the circle
            // passes through both.
            if (elevationGrid.IsEnabled())
            {
                center = GeometryHelper.ToPoint(startPoint.Value);
                edge = GeometryHelper.ToPoint(location.Value);
            }
            else
            {
                edge = GeometryHelper.ToPoint(startPoint.Value);
                center = GeometryHelper.Midpoint(edge, GeometryHelper.ToPoint(location.Value));
            }

            // 60 steps of 6 degrees cover the full turn, the last vertex sitting at 354 degrees,
            // so the start vertex is not repeated; BuildRing receives 60 distinct directions.
            Angle step = Angle.FromDegrees(6d);
            Vector2D radius = GeometryHelper.VectorBetween(center, edge);
            var points = new List<Vector32>();
            for (int i = 0; i < 60; i++)
            {
                Angle angle = step * i;
                Vector2D offset = VectorMath.Rotate(radius, angle, true);
                Point2D point = center + offset;
                // Each planar point is turned into a full Vector32 by one of two lookups, chosen
                // by useMeasurement.
                Vector32 vertex = useMeasurement
                    ? measurementSource.GetCoordinateWithValue(point)
                    : selectionState.FindSelectedItem(point);
                points.Add(vertex);
            }
            circle = GeometryExtensions5.BuildRing(points);
        }
        return circle;
    }

    private ItemList BuildRadiusLine(Vector32? location)
    {
        ItemList line = null;
        // Null whenever line snapping is off, and UpdatePreview then removes both the line and its
        // label.
        if (lineDrawingState.IsSnapping() && startPoint.HasValue && location.HasValue)
        {
            // With the grid enabled, the line runs from the circle's center to the cursor;
            // otherwise it runs from the cursor to the start point, which spans the whole
            // diameter.
            Vector32 from = elevationGrid.IsEnabled() ? startPoint.Value : location.Value;
            Vector32 to = elevationGrid.IsEnabled() ? location.Value : startPoint.Value;
            double height = from.Z;
            // The far end takes the Z of the first end, so the line lies flat at that height.
            var flatTo = new Vector32(to.X, to.Y, height);
            line = GeometryExtensions4.MakeValidRing(new List<Vector32> { from, flatTo });
        }
        return line;
    }

    private Vector32? GetSnappedLocation()
    {
        ContextPair current = GetCurrentLocation();
        if (current == null)
        {
            return null;
        }

        Vector32 location = current.GetFirst();
        // Distance snapping applies only when line snapping is on, Ctrl is not held, the current
        // location has no second part and a start point exists; in every other case the raw
        // location is returned.
        if (lineDrawingState.IsSnapping()
            && !GetIsCtrlHeld()
            && current.GetSecond() == null
            && startPoint.HasValue)
        {
            Point2D start = GeometryHelper.ToPoint(startPoint.Value);
            Point2D end = GeometryHelper.ToPoint(location);
            double distance = GeometryHelper.Distance(end, start);
            // Only the distance from the start point is snapped; the direction toward the cursor
            // is kept.
            double? snappedDistance = snapCalculator.Snap(distance, true);
            if (snappedDistance.HasValue)
            {
                UnitVector2? direction = GeometryHelper.Direction(start, end);
                // No direction, as when the cursor sits on the start point, leaves the unsnapped
                // location.
                if (direction.HasValue)
                {
                    Vector2D offset = VectorMath.Scale(direction.Value, snappedDistance.Value);
                    Point2D snapped = start + offset;
                    // The snapped planar point is resolved back into a full Vector32.
                    location = selectionState.FindSelectedItem(snapped);
                }
            }
        }
        return location;
    }

    private void UpdatePreview()
    {
        Vector32? location = GetSnappedLocation();
        ItemSequence circle = BuildCircle(location, false);
        // The ring is closed for line drawing; no circle means no outline, and the preview is then
        // removed.
        ItemList outline = circle == null ? null : GeometryExtensions5.ToClosedRing(circle);

        if (outline != null)
        {
            Color color = drawingStyle.TemporaryLineSegmentColor;
            if (circlePreview == null)
            {
                circlePreview = drawingFactory.CreateLine(outline, true, color, LineThickness.Normal, false);
            }
            else
            {
                edgeColorizer.SetBoundaryPoints(circlePreview, outline);
            }
        }
        else if (circlePreview != null)
        {
            // The reference is cleared so that the next circle creates a fresh preview rather than
            // updating the one handed to the layer.
            graphicsLayer.Visit(circlePreview);
            circlePreview = null;
        }

        ItemList radius = BuildRadiusLine(location);
        if (radius != null)
        {
            Color color = drawingStyle.TemporaryLineSegmentColor;
            double length = GeometryExtensions4.GetLength(radius);
            string text = unitSettings.FormatLength(length);
            // The label sits at the line's midpoint and shows its length formatted by the unit
            // settings.
            Vector32 labelPosition = GeometryExtensions4.GetPointAtFraction(radius, 0.5);
            if (radiusLabel == null)
            {
                radiusLabel = drawingFactory.CreateText(labelPosition, text, color, TextSize.Normal, FontStyle.Center, ITextStyle.Bottom, true);
            }
            else
            {
                edgeColorizer.SetLabelText(radiusLabel, text);
                edgeColorizer.SetLabelPosition(radiusLabel, labelPosition);
            }

            if (radiusLine == null)
            {
                radiusLine = drawingFactory.CreateLine(radius, true, color, LineThickness.Normal, false);
                // Returning here means the cleanup below runs only when no radius line was built.
                return;
            }
            edgeColorizer.SetBoundaryPoints(radiusLine, radius);
            return;
        }

        if (radiusLabel != null)
        {
            graphicsLayer.Visit(radiusLabel);
            radiusLabel = null;
        }
        if (radiusLine != null)
        {
            graphicsLayer.Visit(radiusLine);
            radiusLine = null;
        }
    }
}
