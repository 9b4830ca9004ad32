/*
 * Map tool that builds a rectangular boundary from three inputs. Clicks go through
 * PublishCurrentSelection: the first click sets the first corner, the second sets the far end of
 * the base line, and the third commits. The third point's perpendicular offset from the base line
 * is copied to both base points to form the other two corners. A subscription recomputes an
 * optional square snap whenever the cursor changes. RefreshOverlayFeatures redraws the preview
 * line, or rectangle, and a width label after every change of input. Undo in LoadCoreAsync steps
 * back one input at a time. Committing adds the boundary and inserts the clicked corners into any
 * boundary items they snapped to.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// A map tool which draws a rectangular boundary from a base line and a third point that gives its width
/// </summary>
internal sealed class RectangleDrawTool : SurveyMapViewModelBase
{
    /// <summary>
    /// Formats the width label shown in the preview.
    /// </summary>
    private readonly IUnitSettings2 unitSettings;
    private readonly ISnapCalculator snapCalculator;
    private readonly DrawingStyle drawingStyle;
    private readonly EdgeColorizer edgeColorizer;
    private readonly IConverterFactory converterFactory;
    private readonly ILineDrawingState lineDrawingState;
    private readonly IObservableList observableList;
    private readonly IStyleWriter styleWriter;
    /// <summary>
    /// Snapping switch read by IsSnappingEnabled and toggled on disposal.
    /// </summary>
    private readonly IDirtyState snappingState;
    private readonly IDrawingFactory drawingFactory;
    private readonly GraphicsLayer graphicsLayer;
    private readonly ISelectionState selectionState;
    private readonly IItemCollection3 itemCollection;
    /// <summary>
    /// Created once in the constructor and disposed in ResetDrawingState; used for corner heights
    /// only when a rectangle is committed.
    /// </summary>
    private readonly IMeasurementSource terrainSampler;

    // UI elements that we display as temporary items
    private IActiveSelectionView lineSegmentItem;
    /// <summary>
    /// Recreated on every refresh rather than updated in place.
    /// </summary>
    private ChildItem textAnnotationItem;

    // The inputs for the rectangle
    private Vector32? firstInput;
    private Vector32? secondInput;
    /// <summary>
    /// Items the first and second clicks snapped to; committing inserts the matching input point
    /// into each one.
    /// </summary>
    private IPropertyProvider firstSnappedItem;
    private IPropertyProvider secondSnappedItem;
    /// <summary>
    /// Candidate third points. GetPendingInput and GetSnappedItem check them in the order manual,
    /// proposed, square.
    /// </summary>
    private Vector32? manualThirdInput;
    private Vector32? proposedThirdInput;
    private Vector32? squareThirdInput;

    public RectangleDrawTool(IServiceLocator services,
        IUnitSettings2 unitSettings,
        ISnapCalculator snapCalculator,
        DrawingStyle drawingStyle,
        EdgeColorizer edgeColorizer,
        IConverterFactory converterFactory,
        ILineDrawingState lineDrawingState,
        IObservableList observableList,
        IStyleWriter styleWriter,
        IDirtyState snappingState,
        IPagedSource pagedSource)
        : base(services)
    {
        this.unitSettings = unitSettings;
        this.snapCalculator = snapCalculator;
        this.drawingStyle = drawingStyle;
        this.edgeColorizer = edgeColorizer;
        this.converterFactory = converterFactory;
        this.lineDrawingState = lineDrawingState;
        this.observableList = observableList;
        this.styleWriter = styleWriter;
        this.snappingState = snappingState;
        this.drawingFactory = services.GetValidator();
        this.graphicsLayer = services.GetBuilder();
        this.selectionState = services.GetReader();
        this.itemCollection = services.GetMapper();
        this.terrainSampler = pagedSource.GetItemAt(null, 100);

        // Runs on each change from GetItemIdChanges. It recomputes the square snap, clears the
        // manual and proposed third points, and redraws the preview.
        this.subscriptions.Add(new ObservableSubscription<Vector32?>(this.GetItemIdChanges(), o =>
        {
            // No square snap before both base points exist, while Ctrl is held, without a cursor
            // location, or when the location carries a second element such as an item under the
            // cursor.
            if (!this.firstInput.HasValue || !this.secondInput.HasValue || this.GetIsCtrlHeld() ||
                this.GetCurrentLocation() == null || this.GetCurrentLocation().GetSecond() != null)
            {
                this.squareThirdInput = null;
            }
            else
            {
                // Snap the width to the length of the base line when the cursor is close to it
                var baseLine = new PointPair2(GeometryHelper.ToPoint2D(this.firstInput.Value), GeometryHelper.ToPoint2D(this.secondInput.Value));
                Vector32 cursor = this.GetCurrentLocation().GetFirst();
                Point2D cursor2D = GeometryHelper.ToPoint2D(cursor);
                Point2D projected = GeometryExtensions3.ProjectPoint(baseLine, cursor2D, false);
                Vector2D offset = GeometryHelper.VectorBetween(projected, cursor2D);
                double baseLength = baseLine.Length();
                double difference = Math.Abs(offset.GetScaleZ() - baseLength);
                // The snap triggers when the cursor's distance from the base line is within 2.5%
                // of the base length. For a 40 m base the tolerance is 1 m, so a cursor 39.3 m off
                // snaps to exactly 40 m.
                double tolerance = baseLength * 0.025;

                if (difference <= tolerance)
                {
                    Vector2D squareOffset = VectorMath.Scale(offset, baseLength / offset.GetScaleZ());
                    // The snapped point keeps the cursor's height; only its plan position moves.
                    this.squareThirdInput = GeometryHelper.ToVector(projected + squareOffset, cursor.Z);
                }
                else
                {
                    this.squareThirdInput = null;
                }
            }

            this.proposedThirdInput = null;
            this.manualThirdInput = null;
            this.RefreshOverlayFeatures();
        }));
    }

    #region Map tool overrides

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
        // Follows the shared switch that DisposeCoreAsync toggles.
        return this.snappingState.IsSnappingEnabled();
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
    /// Clears all inputs and the preview before disposing the terrain sampler.
    /// </summary>
    protected override void ResetDrawingState()
    {
        this.ResetInputs();
        this.terrainSampler?.Dispose();
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.Drawing;
    }

    protected override void OnExitDrawingMode()
    {
        this.ResetInputs();
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.RectangleDrawing;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return ProjectItemType.Boundary;
    }

    /// <summary>
    /// Undo removes the latest base input, or ends drawing mode when only the first remains. Once
    /// both base points are cleared it does nothing.
    /// </summary>
    protected override Task LoadCoreAsync()
    {
        if (this.secondInput.HasValue)
        {
            // Clear the second input only
            this.secondInput = null;
            this.secondSnappedItem = null;

            this.RefreshOverlayFeatures();
        }
        else if (this.firstInput.HasValue)
        {
            // Clear the first input and return to the start state
            this.firstInput = null;
            this.firstSnappedItem = null;
            this.SetDrawingMode(BreaklineStatus.None);

            this.RefreshOverlayFeatures();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Pending results are cleared on every click, before the click is applied.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();
        this.itemCollection.Clear();

        if (!this.firstInput.HasValue)
        {
            // The first click also records any boundary item under the cursor and switches the
            // tool into drawing mode.
            this.firstInput = this.GetPendingInput();
            this.firstSnappedItem = this.GetSnappedItem();
            this.SetDrawingMode(BreaklineStatus.Drawing);
        }
        else if (!this.secondInput.HasValue)
        {
            Vector32? candidate = this.GetPendingInput();
            Point2D? candidate2D = candidate.HasValue ? GeometryHelper.ToPoint2D(candidate.Value) : (Point2D?)null;
            Point2D? first2D = this.firstInput.HasValue ? GeometryHelper.ToPoint2D(this.firstInput.Value) : (Point2D?)null;

            // Ignore a second click in the same place as the first one
            if (candidate2D != first2D)
            {
                this.secondInput = candidate;
                this.secondSnappedItem = this.GetSnappedItem();
            }
        }
        else
        {
            // Once both base points exist, any further click tries to commit. If no rectangle can
            // be formed, CommitRectangle does nothing and the inputs stay.
            this.CommitRectangle();
        }

        this.RefreshOverlayFeatures();
    }

    protected override Task DisposeCoreAsync()
    {
        // This flips the snapping switch rather than setting it, and selection being enabled depends on
        // that switch.
        this.snappingState.SetSnappingEnabled(!this.snappingState.IsSnappingEnabled());
        this.RefreshLocation();
        return base.DisposeCoreAsync();
    }

    #endregion

    #region Helper methods

    /// <summary>
    /// Redraws the rectangle outline and the width annotation from the current inputs
    /// </summary>
    private void RefreshOverlayFeatures()
    {
        var color = Colors.Green;
        // Preview heights come from the selection state rather than the terrain sampler. When no
        // rectangle is possible, the fallback is the rubber-band line from the first point.
        ItemSequence boundingRect = this.GetComputedInitialBoundingRect(false);
        ItemList shape = (boundingRect != null ? GeometryExtensions5.ToClosedRing(boundingRect) : null) ??
                         this.GetComputedDefaultShape();

        // Green means a computed third point, proposed or square-snapped, is in use.
        Color lineBoxAndTextColor = this.proposedThirdInput.HasValue || this.squareThirdInput.HasValue ? color : this.drawingStyle.TemporaryLineSegmentColor;
        if (shape != null)
        {
            if (this.lineSegmentItem == null)
            {
                // The line item is created once and then only moved and recoloured. It is removed
                // when no shape remains, so the next shape creates a fresh one.
                this.lineSegmentItem = this.drawingFactory.CreateLine(shape, true,
                    lineBoxAndTextColor, LineThickness.Normal, false);
            }
            else
            {
                this.edgeColorizer.SetBoundaryPoints(this.lineSegmentItem, shape);
                this.edgeColorizer.SetBoundaryColor(this.lineSegmentItem, lineBoxAndTextColor);
            }
        }
        else if (this.lineSegmentItem != null)
        {
            this.graphicsLayer.Visit(this.lineSegmentItem);
            this.lineSegmentItem = null;
        }

        if (this.textAnnotationItem != null)
        {
            // The old label is removed first, so at most one label exists even when no new text is
            // produced.
            this.graphicsLayer.Visit(this.textAnnotationItem);
            this.textAnnotationItem = null;
        }

        var textInfo = this.GetComputedTextInfo();

        if (textInfo != null)
        {
            var location = textInfo.Item1;
            var text = textInfo.Item2;

            this.textAnnotationItem = this.drawingFactory.CreateText(location, text,
                lineBoxAndTextColor, TextSize.Normal, FontStyle.Center,
                ITextStyle.Bottom, true);
        }
    }

    /// <summary>
    /// Gets the location of the next input: a chosen third point if there is one, otherwise the cursor location
    /// </summary>
    private Vector32? GetPendingInput()
    {
        // A manual third point beats a proposed one, which beats the square snap. The cursor
        // location is the fallback and may be null.
        if (this.manualThirdInput.HasValue)
        {
            return this.manualThirdInput.Value;
        }
        else if (this.proposedThirdInput.HasValue)
        {
            return this.proposedThirdInput.Value;
        }
        else if (this.squareThirdInput.HasValue)
        {
            return this.squareThirdInput.Value;
        }

        return this.GetCurrentLocation()?.GetFirst();
    }

    /// <summary>
    /// Gets the item under the cursor that should receive the clicked point, if any
    /// </summary>
    private IPropertyProvider GetSnappedItem()
    {
        // Computed third points are not tied to any item under the cursor, so they never snap to
        // one.
        if (this.manualThirdInput.HasValue || this.proposedThirdInput.HasValue || this.squareThirdInput.HasValue)
        {
            return null;
        }

        ContextPair location = this.GetCurrentLocation();
        // Only an item whose GetOptions() equals ColorScheme.Boundary counts; the value returned
        // is its GetWriter() result.
        if (location != null && location.GetSecond()?.GetOptions() == ColorScheme.Boundary)
        {
            return this.GetCurrentLocation()?.GetSecond()?.GetWriter();
        }

        return null;
    }

    private void ResetInputs()
    {
        this.firstInput = null;
        this.secondInput = null;
        this.firstSnappedItem = null;
        this.secondSnappedItem = null;
        // Returns the tool to its start state and clears the preview; the third-point fields are
        // left for the cursor subscription to reset.
        this.SetDrawingMode(BreaklineStatus.None);
        this.RefreshOverlayFeatures();
    }

    private void CommitRectangle()
    {
        IStrokeStyleProvider boundary = null;
        // Committing samples the terrain for the two new corners, unlike the preview, which uses
        // the selection state.
        ItemSequence rectangle = this.GetComputedInitialBoundingRect(true);

        if (rectangle != null)
        {
            // The boundary creation and both point insertions happen while list changes are
            // deferred; the new boundary is added to the collection only after the deferral ends.
            using (this.observableList.DeferChanges())
            {
                boundary = this.converterFactory.CreateFromMde(rectangle);

                // Add the corner points to the items that were clicked
                if (this.firstSnappedItem != null && this.firstInput.HasValue)
                {
                    var firstVisitor = new ItemInsertionVisitor(this.styleWriter, this.firstInput.Value);
                    this.firstSnappedItem.Accept(firstVisitor);
                }

                if (this.secondSnappedItem != null && this.secondInput.HasValue)
                {
                    var secondVisitor = new ItemInsertionVisitor(this.styleWriter, this.secondInput.Value);
                    this.secondSnappedItem.Accept(secondVisitor);
                }
            }

            this.itemCollection.AddRange(new IPropertyProvider[] { boundary });
            this.ResetInputs();
        }
    }

    /// <summary>
    /// Gets the rectangle spanned by both inputs and the pending third point, or null, if we don't have enough information
    /// to compute it
    /// </summary>
    private ItemSequence GetComputedInitialBoundingRect(bool sampleTerrain)
    {
        Vector32? thirdInput = this.GetPendingInput();

        // Needs both base points, a pending third point and a base line of non-zero length.
        if (!this.firstInput.HasValue || !this.secondInput.HasValue || !thirdInput.HasValue || this.firstInput.Value == this.secondInput.Value)
            return null;

        Point2D first = GeometryHelper.ToPoint2D(this.firstInput.Value);
        Point2D second = GeometryHelper.ToPoint2D(this.secondInput.Value);
        var baseLine = new PointPair2(first, second);
        Point2D third = GeometryHelper.ToPoint2D(thirdInput.Value);

        // The offset runs from the third point's projection on the base line to the third point.
        // It is perpendicular to the base in plan, so both corners shift by the same vector.
        Vector2D offset = GeometryHelper.VectorBetween(GeometryExtensions3.ProjectPoint(baseLine, third, false), third);
        // A third point lying almost on the base line gives no width, and no rectangle is built.
        if (offset.GetScaleZ() < 0.0001)
            return null;

        var planarOffset = new Vector2D(offset.GetScaleX(), offset.GetScaleY());
        Point2D firstCorner = first + planarOffset;
        Point2D secondCorner = second + planarOffset;

        Vector32 firstCornerLocation;
        Vector32 secondCornerLocation;
        if (sampleTerrain)
        {
            firstCornerLocation = this.terrainSampler.GetCoordinateWithValue(firstCorner);
            secondCornerLocation = this.terrainSampler.GetCoordinateWithValue(secondCorner);
        }
        else
        {
            firstCornerLocation = this.selectionState.FindSelectedItem(firstCorner);
            secondCornerLocation = this.selectionState.FindSelectedItem(secondCorner);
        }

        // The order first, second, second corner, first corner walks the perimeter, so the ring's
        // edges do not cross.
        return GeometryExtensions5.BuildRing(new List<Vector32> { this.firstInput.Value, this.secondInput.Value, secondCornerLocation, firstCornerLocation });
    }

    private Tuple<Vector32, string> GetComputedTextInfo()
    {
        // The && binds tighter than ||, so a label appears only while snapping, after the first
        // click, and with either a square-snapped or a manual third point.
        if (!this.lineDrawingState.IsSnapping() || !this.firstInput.HasValue || !this.squareThirdInput.HasValue && !this.manualThirdInput.HasValue)
            return null;

        Vector32? snapped = this.squareThirdInput;
        // The square-snapped point takes precedence over the manual one.
        Vector32 measured = snapped.HasValue ? snapped.GetValueOrDefault() : this.manualThirdInput.Value;

        Vector32 position;
        double length;
        if (!this.secondInput.HasValue)
        {
            position = GeometryHelper.Midpoint(this.firstInput.Value, measured);
            length = GeometryHelper.Distance(this.firstInput.Value, measured);
        }
        else
        {
            // With a base line, the label shows the width in 3D and sits at the rectangle's
            // centre. For a base from (0,0) to (10,0) and a point at (3,4), the width is 4 and the
            // label sits at (5,2).
            var baseLine = new LineSegment(this.firstInput.Value, this.secondInput.Value);
            Vector33 offset = GeometryHelper.VectorBetween(GeometryExtensions3.ProjectPoint3D(baseLine, measured, false), measured);
            length = offset.Length;
            position = GeometryHelper.Midpoint(baseLine.start, baseLine.end) + VectorExtensions2.Scale(offset, 0.5);
        }

        string text = this.unitSettings.FormatLength(length);
        return new Tuple<Vector32, string>(position, text);
    }

    /// <summary>
    /// Gets the line from the first input to the pending input while the second input is still missing
    /// </summary>
    private ItemList GetComputedDefaultShape()
    {
        Vector32? pendingInput = this.GetPendingInput();

        // This shape is only the first-point-to-cursor line drawn before the second click; a
        // pending point equal to the first gives nothing.
        if (!this.firstInput.HasValue || this.secondInput.HasValue || !pendingInput.HasValue || pendingInput.Value == this.firstInput.Value)
            return null;

        return GeometryExtensions4.MakeValidRing(new List<Vector32> { this.firstInput.Value, pendingInput.Value });
    }

    #endregion
}
