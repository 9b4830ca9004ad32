/*
 * Lets the user split one line item on a survey map, either at an existing vertex or at a point
 * picked on its outline. RebuildSplitState hides the line and copies its points into vertices. It
 * then draws a locked marker for each vertex and a green outline. Selection changes choose a
 * vertex or a split position, and PublishCurrentSelection runs ApplySplit, which creates the
 * replacement line, removes the original and rebuilds. Closed and open lines are told apart by
 * type, and isClosed decides which cast the later steps use. ResetDrawingState removes the drawn
 * markers and shows the line again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Observable;

internal sealed class LineSplittingViewModel : SurveyMapViewModelBase
{
    /// <summary>
    /// Copy of the line's points taken by RebuildSplitState; entry i here matches marker i in
    /// vertexMarkers.
    /// </summary>
    private readonly List<Vector32> vertices;

    /// <summary>
    /// One locked point marker for each entry in vertices, in the same order, so a selected
    /// marker's index is also a vertex index.
    /// </summary>
    private readonly List<IPlottedItem> vertexMarkers;

    private readonly GraphicsLayer graphicsLayer;

    private readonly EdgeColorizer edgeColorizer;

    private readonly IDrawingFactory drawingFactory;

    private readonly DrawingLayer drawingLayer;

    private readonly ISelectionState selectionState;

    private readonly IChangeApplier changeApplier;

    private readonly IItemVisibility itemVisibility;

    private readonly IEntityVisitor entityVisitor;

    private readonly IItemFactory itemFactory;

    private readonly IItemCollection3 itemCollection;

    private readonly IObservableList changeTracker;

    private readonly DorveTo.Core.Common.Toolkit.Color.Color highlightColor = DorveTo.Core.Common.Toolkit.Color.Colors.Red;
    private readonly DorveTo.Core.Common.Toolkit.Color.Color normalColor = DorveTo.Core.Common.Toolkit.Color.Colors.White;

    /// <summary>
    /// Crosshair drawn at splitPosition; it is null whenever UpdateSplitMarker was last given no
    /// position.
    /// </summary>
    private IPlottedItem splitMarker;
    /// <summary>
    /// Green line drawn over the line being split. Selecting it supplies a free split position, and
    /// while it exists PublishCurrentSelection attempts a split.
    /// </summary>
    private IActiveSelectionView outline;

    /// <summary>
    /// Index of the chosen vertex, or -1 when no vertex is chosen.
    /// </summary>
    private int selectedVertexIndex = -1;
    /// <summary>
    /// Point picked on the outline. OnSelectionChanged clears it whenever a vertex is chosen.
    /// </summary>
    private Vector32? splitPosition;
    /// <summary>
    /// The item being split. It is replaced by the created line after each split, and by another
    /// line when the item selection changes.
    /// </summary>
    private IPropertyProvider lineToSplit;

    /// <summary>
    /// Set from the type of lineToSplit in RebuildSplitState. ApplyLineVisibility uses it to pick
    /// its cast, so it must describe lineToSplit whenever that method runs.
    /// </summary>
    private bool isClosed;

    public LineSplittingViewModel(IServiceLocator serviceLocator,
        GraphicsLayer graphicsLayer,
        EdgeColorizer edgeColorizer,
        IDrawingFactory drawingFactory,
        DrawingLayer drawingLayer,
        ISelectionState selectionState,
        IChangeApplier changeApplier,
        IItemVisibility itemVisibility,
        IEntityVisitor entityVisitor,
        IItemFactory itemFactory,
        IItemCollection3 itemCollection,
        IObservableList changeTracker,
        IPropertyProvider lineToSplit)
        : base(serviceLocator)
    {
        this.graphicsLayer = graphicsLayer;
        this.edgeColorizer = edgeColorizer;
        this.drawingFactory = drawingFactory;
        this.drawingLayer = drawingLayer;
        this.selectionState = selectionState;
        this.changeApplier = changeApplier;
        this.itemVisibility = itemVisibility;
        this.entityVisitor = entityVisitor;
        this.itemFactory = itemFactory;
        this.itemCollection = itemCollection;
        this.changeTracker = changeTracker;
        this.lineToSplit = lineToSplit;

        vertices = new List<Vector32>();
        vertexMarkers = new List<IPlottedItem>();

        splitMarker = null;
        splitPosition = null;
        selectedVertexIndex = -1;

        // Every emission of the selected-item stream reruns OnSelectionChanged, which reads the
        // selection again rather than using the emitted value.
        subscriptions.Add(new ObservableSubscription<Measurement2?>(selectionState.SelectedJnaStream(), r => OnSelectionChanged()));

        // Only change batches that touch lineToSplit rebuild the markers. The payload is mapped to
        // a constant because OnLineChanged needs no data.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(changeTracker.ObserveChanges()
            .Where(IsAffectingLine)
            .Select(a => ObservableBoolean.Default), s => OnLineChanged()));

        // The item selection decides whether to keep splitting this line, switch to another line,
        // or leave the tool.
        subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(itemCollection.GetItemChanges(),
            selected => OnItemsChanged(selected)));
    }

    protected override bool CanPublishSelection()
    {
        return true;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return true;
    }

    protected override bool IsGroupingEnabled()
    {
        return true;
    }

    protected override bool ShouldClearSelection()
    {
        return false;
    }

    protected override bool GetInitialSelection()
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

    protected override bool IsSnappingEnabled()
    {
        return false;
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.SplitLine;
    }

    protected override void OnExitDrawingMode()
    {
    }

    protected override DorveTo.Core.Common.Domain.Input.InputMode ReadInputMode()
    {
        return DorveTo.Core.Common.Domain.Input.InputMode.LineSplitting;
    }

    protected override DorveTo.Core.Common.Domain.Project.ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    /// <summary>
    /// Builds the markers and outline for the starting line as soon as listening begins.
    /// </summary>
    protected override void OnListeningStarted()
    {
        RebuildSplitState();
    }

    /// <summary>
    /// Undoes what RebuildSplitState drew: the outline, the vertex markers and the split marker are
    /// passed to graphicsLayer.Visit, the same step RebuildSplitState uses to discard old markers,
    /// and the line is made visible again.
    /// </summary>
    protected override void ResetDrawingState()
    {
        if (outline != null)
        {
            graphicsLayer.Visit(outline);
            outline = null;
        }

        // Clear any side-effects on the document
        foreach (IPlottedItem marker in vertexMarkers)
        {
            graphicsLayer.Visit(marker);
        }

        vertexMarkers.Clear();

        UpdateSplitMarker(null);

        ApplyLineVisibility(true);
    }

    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();

        // A split is attempted only after the base publishing step and only while an outline
        // exists; BuildOutline gives none for a one-vertex line.
        if (outline != null)
        {
            ApplySplit();
        }
    }

    /// <summary>
    /// Each drawn marker is cast directly to IFlagProvider2, so a drawn item that does not
    /// implement it makes this throw.
    /// </summary>
    protected override HashSet<IFlagProvider2> CreateSelectionSet()
    {
        var items = new HashSet<IFlagProvider2>();

        foreach (IPlottedItem marker in vertexMarkers)
        {
            items.Add((IFlagProvider2)marker);
        }

        if (splitMarker != null)
        {
            items.Add((IFlagProvider2)splitMarker);
        }

        if (outline != null)
        {
            items.Add((IFlagProvider2)outline);
        }

        return items;
    }

    /// <summary>
    /// Closed versus open is decided by type alone: IStrokeStyleProvider means closed and
    /// IStyledItem means open. Because of the check order, an item implementing both counts as
    /// closed. Any other type throws.
    /// </summary>
    private static bool IsClosedLine(IPropertyProvider item)
    {
        if (item is IStrokeStyleProvider)
        {
            return true;
        }
        else if (item is IStyledItem)
        {
            return false;
        }

        throw new Exception(StringResolver.ResolveString(-1973157777));
    }

    /// <summary>
    /// Returns the index at which position must be inserted so that it lands inside the segment
    /// nearest to it. Zero-length segments are skipped. A strictly smaller distance is needed to
    /// replace the best, so the earliest of equally near segments wins. If no segment qualifies,
    /// closestIndex stays -1 and 0 is returned.
    /// </summary>
    private static int FindInsertIndex(IReadOnlyList<Vector32> splitLinePoints, Vector32 position, bool closed)
    {
        // Open line with points 0,1,2,3 and position nearest segment 1-2: closestIndex is 1 and 2
        // is returned, between those points. A closed line tests the closing segment 3-0 first
        // (previous 3), and if that one is nearest, 4 is returned and the position goes after the
        // last point.
        int previous = closed ? splitLinePoints.Count - 1 : 0;
        int current = closed ? 0 : 1;

        double closestDist = double.MaxValue;
        int closestIndex = -1;

        for (; current < splitLinePoints.Count; current++)
        {
            Vector32 start = splitLinePoints[previous];
            Vector32 end = splitLinePoints[current];

            if (start != end)
            {
                // The position is projected onto the segment, and only the plan distance to that
                // projection is compared.
                Vector32 projected = GeometryExtensions3.ProjectPoint3D(new LineSegment(splitLinePoints[previous], splitLinePoints[current]), position, true);

                double xyDistSq = GeometryHelper.PlanDistance(position, projected);

                if (xyDistSq < closestDist)
                {
                    closestDist = xyDistSq;
                    closestIndex = previous;
                }
            }

            previous = current;
        }

        // Insert the position after the closest index
        return closestIndex + 1;
    }

    private void OnLineChanged()
    {
        RebuildSplitState();
    }

    /// <summary>
    /// Chooses the split target from the current selection. A selected vertex marker wins;
    /// otherwise a selection on the outline may give a free split position.
    /// </summary>
    private void OnSelectionChanged()
    {
        int first, last;

        bool found = false;

        IReadOnlyList<ISelectableItem> selection = selectionState.GetSelectedList();

        IEnumerable<IPlottedItem> selectedMarkers = selection
            .Select(item => item.GetStore())
            .OfType<IPlottedItem>();

        // Open lines exclude their two end markers, since a split there would leave one piece with
        // a single point; closed lines allow every vertex. With 5 markers, an open line accepts
        // indices 1 to 3.
        first = 1;
        last = vertexMarkers.Count - 2;

        if (isClosed)
        {
            first = 0;
            last = vertexMarkers.Count - 1;
        }

        foreach (IPlottedItem marker in selectedMarkers)
        {
            for (int index = first; index <= last; index++)
            {
                if (vertexMarkers[index] == marker)
                {
                    // Only a different vertex is highlighted again, but choosing any vertex clears
                    // a free split position.
                    if (selectedVertexIndex != index)
                    {
                        SelectVertex(index);
                    }

                    splitPosition = null;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                break;
            }
        }

        if (!found)
        {
            // No eligible vertex is selected, so the highlight is cleared and the outline is
            // searched for a picked position.
            SelectVertex(-1);

            IReadOnlyList<ISelectableItem> current = selectionState.GetSelectedList();

            splitPosition = null;

            foreach (ISelectableItem item in current)
            {
                // Only the first selected item belonging to the outline is checked. Unless its
                // validator is ColorScheme.Line, no split position is set.
                if (item.GetStore() == outline)
                {
                    if (item.GetValidator() != ColorScheme.Line)
                    {
                        break;
                    }

                    splitPosition = item.GetConverter();
                    break;
                }
            }
        }

        // Creates, moves or removes the crosshair to match the result; null removes it.
        UpdateSplitMarker(splitPosition);
    }

    /// <summary>
    /// Keeps a single split marker in step with posToUse. It is created locked in the highlight
    /// colour when first needed, moved when it already exists, and discarded and set to null when
    /// no position is given.
    /// </summary>
    private void UpdateSplitMarker(Vector32? posToUse)
    {
        if (splitMarker == null)
        {
            if (posToUse.HasValue)
            {
                splitMarker = drawingFactory.CreatePoint(posToUse.Value,
                    true, highlightColor, ColorValue.Crosshair,
                    PointSymbolSize.Normal, true);

                drawingLayer.SetLocked(splitMarker, true);
            }
        }
        else
        {
            if (posToUse.HasValue)
            {
                edgeColorizer.SetMarkerPosition(splitMarker, posToUse.Value);
            }
            else
            {
                graphicsLayer.Visit(splitMarker);
                splitMarker = null;
            }
        }
    }

    /// <summary>
    /// Selecting exactly the current line changes nothing. Selecting one other open or closed line
    /// restarts splitting on it. Any other selection, including none or several items, leaves the
    /// tool through ExitDrawing.
    /// </summary>
    private void OnItemsChanged(IEnumerable<ITreeNode> selectedItems)
    {
        var itemList = selectedItems.ToList();
        if (itemList.Count != 1 || itemList[0].SelectedItem != lineToSplit)
        {
            selectedVertexIndex = -1;

            if (itemList.Count == 1)
            {
                if (itemList[0].SelectedItem is IStrokeStyleProvider || itemList[0].SelectedItem is IStyledItem)
                {
                    BeginSplit(itemList[0].SelectedItem);
                    return;
                }
            }

            ExitDrawing();
        }
    }

    private void BeginSplit(IPropertyProvider lineOrPlineToSplit)
    {
        // Order matters: these resets run while lineToSplit and isClosed still describe the old
        // line, so the old line is shown again before RebuildSplitState hides the new one.
        UpdateSplitMarker(null);

        ApplyLineVisibility(true);

        // Set the new object to split
        lineToSplit = lineOrPlineToSplit;

        // Initialize the split data structures
        RebuildSplitState();
    }

    private void SelectVertex(int pos)
    {
        selectedVertexIndex = pos;

        // Display the points again to highlight the correct one
        HighlightVertices();
    }

    /// <summary>
    /// Recolours every marker, so only the marker at selectedVertexIndex is red and the rest are
    /// white; -1 leaves all of them white.
    /// </summary>
    private void HighlightVertices()
    {
        // Highlight the selected one and make the other colors normal
        for (int index = 0; index < vertexMarkers.Count; index++)
        {
            var color = normalColor;
            if (index == selectedVertexIndex)
            {
                color = highlightColor;
            }

            edgeColorizer.SetMarkerColor(vertexMarkers[index], color);
        }
    }

    /// <summary>
    /// Replaces lineToSplit with the split result. It works on a copy of vertices, inserting any
    /// free position, then clears the choice and rebuilds the markers from the new line.
    /// </summary>
    private void ApplySplit()
    {
        if (selectedVertexIndex == -1 && !splitPosition.HasValue)
        {
            // Then we don't have anything to change
            return;
        }

        List<Vector32> points = vertices.ToList();
        int splitIndex = selectedVertexIndex;

        // A free position takes precedence: its insert index becomes the split index, and the
        // position becomes a real vertex there.
        if (splitPosition.HasValue)
        {
            splitIndex = FindInsertIndex(points, splitPosition.Value, isClosed);

            points.Insert(splitIndex, splitPosition.Value);
        }

        // The original line is made visible again before it is replaced, undoing the hiding done
        // by RebuildSplitState.
        ApplyLineVisibility(true);

        if (isClosed)
        {
            ItemList splitLine;

            // Splitting a ring at index 0 opens it there; repeating the first point gives a path
            // that starts and ends at that vertex.
            if (splitIndex == 0)
            {
                points.Add(points[0]);
                splitLine = GeometryExtensions4.MakeValidRing(points);
            }
            else
            {
                // Otherwise the ring is rotated so it starts and ends at the split point. For
                // points A,B,C,D and splitIndex 2, head is A,B,C and tail is C,D, which gives
                // C,D,A,B,C.
                List<Vector32> head = points.GetRange(0, splitIndex + 1);
                List<Vector32> tail = points.GetRange(splitIndex, points.Count - splitIndex);

                tail.AddRange(head);

                splitLine = GeometryExtensions4.MakeValidRing(tail);
            }

            // A null result from MakeValidRing leaves the original untouched.
            if (splitLine != null)
            {
                // The new line is added and the original removed inside one DeferChanges scope.
                // Afterwards lineToSplit refers to the created IStyledItem, which the rebuild
                // below reads.
                using (changeTracker.DeferChanges())
                {
                    var original = (IStrokeStyleProvider)lineToSplit;

                    IStyledItem line = itemFactory.CreateLineStyle(original.GetName(), original.GetOrder(),
                        original.GetLayerId(), original.GetHeight(), original.IsVisible,
                        splitLine, original.Width, original.GetStrokeColor(), original.IsActive(),
                        original.GetFontColor(), original.GetAnnotationSize());

                    lineToSplit = line;
                    itemCollection.AddRange(new IPropertyProvider[] { lineToSplit });
                    entityVisitor.Remove(original);
                }
            }
        }
        else
        {
            // An open line splits into two pieces that share the split vertex. Points A,B,C,D with
            // splitIndex 1 give A,B and B,C,D.
            List<Vector32> firstPoints = points.GetRange(0, splitIndex + 1);
            List<Vector32> secondPoints = points.GetRange(splitIndex, points.Count - splitIndex);

            ItemList firstLine = GeometryExtensions4.MakeValidRing(firstPoints);
            ItemList secondLine = GeometryExtensions4.MakeValidRing(secondPoints);

            // Nothing changes unless both pieces are valid.
            if (firstLine != null && secondLine != null)
            {
                var original = (IStyledItem)lineToSplit;

                using (changeTracker.DeferChanges())
                {
                    IStyledItem first = itemFactory.CreateLineStyle(original.GetName(), original.GetOrder(),
                        original.GetLayerId(), original.GetHeight(), original.IsVisible,
                        firstLine, original.Width, original.GetColor(), original.IsActive(),
                        original.GetFontColor(), original.GetAnnotationSize());

                    itemFactory.CreateLineStyle(original.GetName(), original.GetOrder(),
                        original.GetLayerId(), original.GetHeight(), original.IsVisible,
                        secondLine, original.Width, original.GetColor(), original.IsActive(),
                        original.GetFontColor(), original.GetAnnotationSize());

                    lineToSplit = first;
                    itemCollection.AddRange(new IPropertyProvider[] { lineToSplit });
                    entityVisitor.Remove(original);
                }
            }
        }

        // Reset the list
        selectedVertexIndex = -1;
        splitPosition = null;
        UpdateSplitMarker(null);
        // Rebuilding from the current lineToSplit redraws the markers and outline for the next
        // split.
        RebuildSplitState();
    }

    /// <summary>
    /// Derives all split state from lineToSplit: the closed flag, the hidden original, vertices,
    /// one marker per vertex and the outline. Old markers and the old outline are discarded first,
    /// so repeated calls do not pile up drawn items.
    /// </summary>
    private void RebuildSplitState()
    {
        vertices.Clear();

        // isClosed must be updated before ApplyLineVisibility, which uses it to choose its cast.
        isClosed = IsClosedLine(lineToSplit);

        ApplyLineVisibility(false);

        // Create the new list
        var points = isClosed ?
            ((IStrokeStyleProvider)lineToSplit).GetStrokeStyle().ToList() :
            ((IStyledItem)lineToSplit).GetStyle().ToList();

        vertices.AddRange(points);

        // Clear the list of points
        foreach (IPlottedItem item in vertexMarkers)
        {
            graphicsLayer.Visit(item);
        }

        vertexMarkers.Clear();

        for (int index = 0; index < vertices.Count; index++)
        {
            // Markers start white and locked; HighlightVertices later recolours them by index.
            IPlottedItem marker = drawingFactory.CreatePoint(vertices[index],
                true, normalColor, ColorValue.Crosshair,
                PointSymbolSize.Normal, true);

            vertexMarkers.Add(marker);

            drawingLayer.SetLocked(marker, true);
        }

        // Now add the outline of the line
        if (outline != null)
        {
            graphicsLayer.Visit(outline);
            outline = null;
        }

        // A one-vertex line gets no outline, which also stops PublishCurrentSelection from
        // applying a split.
        ItemList outlinePoints = BuildOutline();
        if (outlinePoints != null)
        {
            outline = drawingFactory.CreateLine(outlinePoints, true,
                DorveTo.Core.Common.Toolkit.Color.Colors.Green, LineThickness.Normal, true);

            drawingLayer.SetLocked(outline, true);
        }
    }

    /// <summary>
    /// Shows or hides the line through the interface that matches isClosed; the cast throws if
    /// isClosed does not match the type of lineToSplit.
    /// </summary>
    private void ApplyLineVisibility(bool visible)
    {
        if (isClosed)
        {
            itemVisibility.ApplyVisibility((IStrokeStyleProvider)lineToSplit, visible);
            return;
        }

        itemVisibility.ApplyVisibility((IStyledItem)lineToSplit, visible);
    }

    private ItemList BuildOutline()
    {
        // A single vertex yields no outline.
        if (vertices.Count == 1)
        {
            return null;
        }

        List<Vector32> points = vertices.ToList();

        // For a closed line the first point is repeated at the end so the outline also draws the
        // closing segment: A,B,C becomes A,B,C,A.
        if (isClosed)
        {
            // Close the split polyline
            points.Add(points[0]);
        }

        return new ItemList(points);
    }

    /// <summary>
    /// A change batch counts when any entry is an IPropertyDescriptor whose item context is the
    /// line being split; other payloads are ignored.
    /// </summary>
    private bool IsAffectingLine(IReadOnlyList<IPayloadReceiver> changes)
    {
        return changes.Any(IsLineItem);
    }

    private bool IsLineItem(IPayloadReceiver change)
    {
        IPropertyDescriptor descriptor = change as IPropertyDescriptor;
        if (descriptor == null)
        {
            return false;
        }

        return descriptor.GetItemContext() == lineToSplit;
    }
}
