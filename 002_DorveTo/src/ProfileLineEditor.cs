/*
 * Edits the vertices of one styled layer that is drawn as a profile line on the map. Rebuild reads
 * the layer's points into `vertices` and draws one locked point per vertex into `vertexPoints`,
 * which stays index-aligned with `vertices`, plus an area from BuildPath. The streams subscribed
 * in the constructor drive all editing: measurement changes either drag the selected vertices or
 * track the hovered vertex and a pending insertion point, drag start and completion events begin
 * and finish a drag, and the base-class publish inserts a vertex or changes the selection. Every
 * selection change goes through SetSelection, which records the positions that TryEndDrag restores
 * when a drag leaves an invalid path. Edits are written back by SaveVertices inside
 * saveGuard.CloseScope, and OnLayerPropertiesChanged rebuilds only while saveGuard reports open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Handles behavior for editing the vertices of a profile line on the map.
/// </summary>
internal sealed class ProfileLineEditor : SurveyMapViewModelBase
{
    private readonly ISelectionFilterSource selectionFilterSource;
    private readonly IFlightController flightController;
    private readonly IDrawingFactory drawingFactory;
    private readonly EdgeColorizer edgeColorizer;
    private readonly ISelectionState selectionState;
    private readonly IValueResolver valueResolver;
    private readonly DrawingLayer drawingLayer;
    private readonly GraphicsLayer graphicsLayer;
    private readonly IObservableList itemList;
    private readonly IItemProvider itemProvider;
    private readonly IStyleWriter styleWriter;
    private readonly IItemVisibility itemVisibility;
    private readonly IDirtyState snappingState;
    private readonly IToastPresenter toastPresenter;
    /// <summary>
    /// One drawn point per entry of `vertices`, at the same index. Every insert and removal below
    /// updates both lists together so that an index means the same vertex in each.
    /// </summary>
    private readonly List<IPlottedItem> vertexPoints;
    private readonly List<Vector32> vertices;
    private IStyledLayer layer;
    private bool isValid;
    private IVisibleElement area;
    private IPlottedItem insertionMarker;
    /// <summary>
    /// Index of the vertex point currently reported under the cursor, or -1 when there is none.
    /// </summary>
    private int hoveredIndex;
    /// <summary>
    /// Anchor passed to the last SetSelection call, or -1. MoveSelection steps from it, and
    /// shift-navigation removes it when shrinking.
    /// </summary>
    private int anchorIndex;
    /// <summary>
    /// Map location on the layer's line where the next click inserts a vertex. It is null while a
    /// vertex is hovered or when nothing was resolved near the cursor.
    /// </summary>
    private Vector32? pendingVertex;
    private readonly HashSet<int> selectedIndices = new HashSet<int>();
    /// <summary>
    /// Position of each selected vertex when it was selected, or after the last saved drag.
    /// TryEndDrag restores these positions when a drag ends on an invalid path.
    /// </summary>
    private readonly IDictionary<int, Vector32> selectionOrigins = new Dictionary<int, Vector32>();
    private readonly CriticalSectionFlag saveGuard = new CriticalSectionFlag(true);
    /// <summary>
    /// False while a drag is in progress. CanPublishSelection and CanUpdateSelectionGroup return
    /// it, so they are blocked during a drag.
    /// </summary>
    private bool canNavigate = true;
    /// <summary>
    /// Index of the vertex that follows the cursor during a drag, or -1 when no drag is active.
    /// </summary>
    private int dragIndex = -1;
    /// <summary>
    /// Set when TryBeginDrag has already changed the selection for the hovered vertex. The next
    /// PublishCurrentSelection for that same vertex then only resets this field and does not toggle
    /// or reselect the vertex a second time.
    /// </summary>
    private int lastClickedIndex = -1;

    public ProfileLineEditor(
        IServiceLocator serviceLocator,
        ISelectionFilterSource selectionFilterSource,
        ITimedEventSource timedEventSource,
        IFlightController flightController,
        EdgeColorizer edgeColorizer,
        ISelectionState selectionState,
        IValueResolver valueResolver,
        IObservableList itemList,
        IItemProvider itemProvider,
        IStyleWriter styleWriter,
        IItemCollection3 itemCollection,
        IItemVisibility itemVisibility,
        IDirtyState snappingState,
        IToastPresenter toastPresenter,
        IStyledLayer layer) : base(serviceLocator)
    {
        this.selectionFilterSource = selectionFilterSource;
        this.flightController = flightController;
        drawingFactory = serviceLocator.GetValidator();
        this.edgeColorizer = edgeColorizer;
        this.selectionState = selectionState;
        this.valueResolver = valueResolver;
        drawingLayer = serviceLocator.GetRepository();
        graphicsLayer = serviceLocator.GetBuilder();
        this.itemList = itemList;
        this.itemProvider = itemProvider;
        this.styleWriter = styleWriter;
        this.itemVisibility = itemVisibility;
        this.toastPresenter = toastPresenter;
        this.snappingState = snappingState;
        this.layer = layer;
        vertexPoints = new List<IPlottedItem>();
        vertices = new List<Vector32>();

        // Drag start and completion events from the timed source begin and end a vertex drag.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(timedEventSource.StartedStream(), OnDragStarted));
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(timedEventSource.CompletedStream(), OnDragEnded));
        subscriptions.Add(new ObservableSubscription<Measurement2?>(selectionState.SelectedJnaStream(), OnSelectedMeasurementChanged));
        // Only list changes that carry a property descriptor whose context is the edited layer
        // reach OnLayerPropertiesChanged.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
            itemList.ObserveChanges()
                .Where(receivers => receivers.Any(IsOwnLayerPayload))
                .Select(_ => ObservableBoolean.Default),
            _ => OnLayerPropertiesChanged()));
        subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(itemCollection.GetItemChanges(), OnItemsChanged));
        subscriptions.Add(new ObservableSubscription<Vector32>(selectionFilterSource.SelectionChanges(), OnSelectionMoved));
        // Any state change of the selection filter source selects every vertex.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(selectionFilterSource.StateChanges(), _ => SelectAll()));
    }

    /// <inheritdoc/>
    protected override bool IsGroupingEnabled() => false;

    /// <inheritdoc/>
    protected override bool ShouldClearSelection() => false;

    /// <inheritdoc/>
    protected override bool CanPublishSelection() => canNavigate;

    /// <inheritdoc/>
    protected override bool GetInitialSelection() => false;

    /// <inheritdoc/>
    protected override bool CanUpdateSelectionGroup() => canNavigate;

    /// <inheritdoc/>
    protected override bool IsSnappingEnabled() => true;

    /// <inheritdoc/>
    protected override bool GetDefaultInputState() => false;

    /// <inheritdoc/>
    protected override bool GetCurrentInputState() => false;

    /// <inheritdoc/>
    protected override bool CanCopyLabels() => true;

    /// <inheritdoc/>
    protected override void OnListeningStarted()
    {
        // The layer is hidden through itemVisibility while this editor draws its own area and
        // points. The drawing is then built from the layer's current geometry.
        SetLayerVisibility(false);
        Rebuild();
    }

    /// <inheritdoc/>
    protected override void ResetDrawingState()
    {
        // Any active drag is finished first, so an invalid drag is reverted or a valid one saved
        // before the drawings are released.
        TryEndDrag();
        if (area != null)
        {
            graphicsLayer.Visit(area);
            area = null;
        }

        foreach (var point in vertexPoints)
        {
            graphicsLayer.Visit(point);
        }

        // Passing null releases the insertion marker if one exists.
        UpdateInsertionMarker(null);
        selectionFilterSource.SetSelection(null);
        // The layer is shown again only when it is no longer the current item.
        if (itemProvider.GetCurrentItem() != layer)
        {
            SetLayerVisibility(true);
        }
    }

    /// <inheritdoc/>
    protected override ToolKind GetPageKey()
    {
        return ToolKind.ProfileLine;
    }

    /// <inheritdoc/>
    protected override void OnExitDrawingMode()
    {
    }

    /// <inheritdoc/>
    protected override bool CanExport(ExportPipeline pipeline)
    {
        // During a drag, export is allowed only for a pipeline whose writer is the edited layer.
        return dragIndex == -1 || pipeline.GetWriter() == layer;
    }

    /// <inheritdoc/>
    protected override InputMode ReadInputMode()
    {
        return InputMode.ProfileLineEditing;
    }

    /// <inheritdoc/>
    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    /// <inheritdoc/>
    protected override Task InitializeCoreAsync()
    {
        // Initialize deletes the selection and then selects the vertex after the deleted range;
        // Load deletes it and selects the vertex before.
        DeleteSelectedVertices(true);
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override Task LoadCoreAsync()
    {
        DeleteSelectedVertices(false);
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override Task HideCoreAsync()
    {
        // Hide selects every vertex, Suspend steps the selection backward and Commit steps it
        // forward, extending the selection when shift is held.
        SelectAll();
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override Task SuspendCoreAsync()
    {
        MoveSelection(false);
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override Task CommitCoreAsync()
    {
        MoveSelection(true);
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();
        // BuildPath returns null for a single vertex, so no area exists then and clicks are not
        // handled here.
        if (area != null)
        {
            // A click first tries to insert the pending vertex. If nothing is inserted and no
            // vertex is hovered, the click fell on empty space and clears the selection.
            if (!TryInsertPendingVertex() && hoveredIndex == -1)
            {
                SetSelection(new List<int>(), -1);
            }

            // Ctrl toggles the hovered vertex in the selection and anchors the selection on it.
            // For example, with {1,3} selected, ctrl on 3 leaves {1} and ctrl on 2 gives {1,2,3}.
            if (GetIsCtrlHeld())
            {
                if (hoveredIndex != -1)
                {
                    // The drag start already added this vertex, so toggling it here would remove
                    // it again.
                    if (lastClickedIndex == hoveredIndex)
                    {
                        lastClickedIndex = -1;
                        return;
                    }

                    var indices = selectedIndices.ToList();
                    if (selectedIndices.Contains(hoveredIndex))
                    {
                        indices.Remove(hoveredIndex);
                    }
                    else
                    {
                        indices.Add(hoveredIndex);
                    }

                    SetSelection(indices, hoveredIndex);
                    return;
                }
            }
            else if (hoveredIndex != -1)
            {
                // A plain click makes the hovered vertex the only selection, unless the drag start
                // already did so.
                if (lastClickedIndex == hoveredIndex)
                {
                    lastClickedIndex = -1;
                    return;
                }

                SetSelection(new List<int> { hoveredIndex }, hoveredIndex);
            }
        }
    }

    /// <inheritdoc/>
    protected override HashSet<IFlagProvider2> CreateSelectionSet()
    {
        // Every vertex point, the insertion marker and the area form the set the base class works
        // with.
        var items = new HashSet<IFlagProvider2>();
        foreach (var point in vertexPoints)
        {
            items.Add(point);
        }

        if (insertionMarker != null)
        {
            items.Add(insertionMarker);
        }

        if (area != null)
        {
            items.Add(area);
        }

        return items;
    }

    /// <summary>
    /// Inserts the pending vertex (if any) into the nearest segment of the profile line.
    /// </summary>
    /// <returns>True when a vertex was inserted.</returns>
    private bool TryInsertPendingVertex()
    {
        // Does nothing unless OnSelectedMeasurementChanged left a pending location.
        if (pendingVertex.HasValue)
        {
            var location = pendingVertex.Value;
            // A null index means the location equals an end of the nearest segment, so no
            // duplicate vertex is inserted.
            int? index = FindInsertIndex(location);
            if (!index.HasValue)
            {
                return false;
            }

            // The location is converted with FindSelectedItem, the same conversion ToVertex
            // applies to points read from the layer.
            var vertex = selectionState.FindSelectedItem(GeometryHelper.ToPoint2D(location));
            vertices.Insert(index.Value, vertex);
            // The save runs inside both scopes, so the resulting list change neither triggers a
            // Rebuild nor is published item by item.
            using (saveGuard.CloseScope())
            {
                using (itemList.DeferChanges())
                {
                    SaveVertices();
                }
            }

            // The area exists here because PublishCurrentSelection calls this only when `area` is
            // non-null.
            edgeColorizer.SetFrames(area, BuildPath());
            var point = drawingFactory.CreatePoint(vertex, true, SurveyColors.Default, ColorValue.Outline, PointSymbolSize.Normal, true);
            drawingLayer.SetLocked(point, true);
            // The point is inserted at the same index as the vertex to keep both lists aligned.
            vertexPoints.Insert(index.Value, point);
            // The new vertex becomes the only selection, and SetSelection records its position in
            // selectionOrigins.
            SetSelection(new List<int> { index.Value }, index.Value);
            pendingVertex = null;
            // The pending location has been used, so its marker is released.
            if (insertionMarker != null)
            {
                graphicsLayer.Visit(insertionMarker);
                insertionMarker = null;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves the single selected vertex to the given location.
    /// </summary>
    private void OnSelectionMoved(Vector32 location)
    {
        // Moves take effect only when exactly one vertex is selected; with none or several, the
        // location is ignored.
        if (selectedIndices.Count == 1)
        {
            int index = selectedIndices.First();
            location = selectionState.FindSelectedItem(GeometryHelper.ToPoint2D(location));
            vertices[index] = location;
            if (area != null)
            {
                edgeColorizer.SetFrames(area, BuildPath());
            }

            edgeColorizer.SetMarkerPosition(vertexPoints[index], location);
            // The result is saved when the path is valid. A single-vertex layer is saved even when
            // IsValidPath returns false.
            SetValid(IsValidPath(vertices));
            if (isValid || vertices.Count == 1)
            {
                using (saveGuard.CloseScope())
                {
                    SaveVertices();
                }
            }
        }
    }

    /// <summary>
    /// Finds the index at which a vertex at the given location is inserted, based on the nearest segment.
    /// </summary>
    private int? FindInsertIndex(Vector32 location)
    {
        // Scans consecutive vertex pairs (i-1, i) and skips zero-length pairs. It keeps the
        // segment whose projection of the location is closest. For vertices A, B, C with the
        // location closest to B–C, previous is 1 and the result is 2, so the vertex lands between
        // B and C. No segment from the last vertex back to the first is considered.
        double minDistance = double.MaxValue;
        int nearestIndex = -1;
        // This placeholder remains only when no non-zero segment exists, for example with one
        // vertex. nearestIndex then stays -1 and the result is 0, unless the location equals one
        // of the placeholder's ends.
        var nearestSegment = new LineSegment(Vector32.GetZero(), new Vector32(1d, 1d, 1d));
        int previous = 0;
        for (int i = 1; i < vertices.Count; i++)
        {
            var from = vertices[previous];
            var to = vertices[i];
            if (from != to)
            {
                var segment = new LineSegment(from, to);
                var projected = GeometryExtensions3.ProjectPoint3D(segment, location, true);
                double distance = GeometryHelper.Distance(location, projected);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearestIndex = previous;
                    nearestSegment = segment;
                }
            }

            previous = i;
        }

        // A location on an existing endpoint would duplicate that vertex.
        if (nearestSegment.start == location || nearestSegment.end == location)
        {
            return null;
        }

        return nearestIndex + 1;
    }

    /// <summary>
    /// Moves the selection one vertex forward or backward, extending it when requested.
    /// </summary>
    private void MoveSelection(bool forward)
    {
        // With nothing selected, the target is vertex 0. Otherwise the target is one step from the
        // anchor, or from any selected index when the anchor is -1, clamped to the vertex range.
        // With 5 vertices and anchor 4, stepping forward gives 5, which is clamped to 4.
        int target = 0;
        if (selectedIndices.Any())
        {
            int current = anchorIndex == -1 ? selectedIndices.First() : anchorIndex;
            target = forward ? current + 1 : current - 1;
            target = Math.Min(vertices.Count - 1, Math.Max(0, target));
        }

        // With shift held, stepping onto an already selected index drops the old anchor and moves
        // the anchor there. With {2,3} and anchor 3, stepping backward gives {2} with anchor 2.
        // Stepping onto an unselected index adds it instead.
        if (GetIsShiftHeld())
        {
            if (selectedIndices.Contains(target))
            {
                var remaining = new HashSet<int>(selectedIndices);
                if (remaining.Contains(anchorIndex))
                {
                    remaining.Remove(anchorIndex);
                }

                SetSelection(remaining.ToList(), target);
                return;
            }

            var extended = selectedIndices.ToList();
            extended.Add(target);
            SetSelection(extended.ToList(), target);
            return;
        }

        SetSelection(new List<int> { target }, target);
    }

    /// <summary>
    /// Selects all vertices of the profile line.
    /// </summary>
    private void SelectAll()
    {
        // Does nothing on an empty line; otherwise the anchor is index 0.
        if (vertices.Any())
        {
            var indices = new List<int>();
            for (int i = 0; i < vertices.Count; i++)
            {
                indices.Add(i);
            }

            SetSelection(indices, 0);
        }
    }

    /// <summary>
    /// Deletes the selected vertices and selects the next or previous remaining vertex.
    /// </summary>
    private void DeleteSelectedVertices(bool forward)
    {
        if (!selectedIndices.Any())
        {
            return;
        }

        string message;
        // A refused deletion shows a failure toast and leaves vertices and selection unchanged.
        if (!CanDeleteSelectedVertices(out message))
        {
            toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
            return;
        }

        // Removal runs in descending order so that removing one index does not shift the indices
        // still to be removed; for {1,3}, 3 goes first, then 1.
        var indices = selectedIndices.ToList();
        indices.Sort();
        indices.Reverse();
        int i = 0;
        int index;
        while (i < indices.Count)
        {
            index = indices[i];
            vertices.RemoveAt(index);
            graphicsLayer.Visit(vertexPoints[index]);
            vertexPoints.RemoveAt(index);
            i++;
        }

        edgeColorizer.SetFrames(area, BuildPath());
        using (saveGuard.CloseScope())
        {
            SaveVertices();
        }

        // After the reverse sort, the last entry is the lowest deleted index. Forward selects the
        // vertex that moved into that slot; backward selects the one before it. With 5 vertices
        // and {1,3} deleted, the remaining original vertices are 0, 2 and 4, so forward selects
        // index 1 (original 2) and backward selects index 0.
        int next = Math.Min(vertices.Count - 1, indices[indices.Count - 1]);
        if (!forward)
        {
            next = Math.Max(0, next - 1);
        }

        SetSelection(new List<int> { next }, next);
        // Hover and drag indices refer to the old numbering, so they are cleared.
        SetHoveredIndex(-1);
        dragIndex = -1;
    }

    /// <summary>
    /// Checks whether the selected vertices can be deleted without breaking the profile line.
    /// </summary>
    private bool CanDeleteSelectedVertices(out string message)
    {
        // At least two vertices must remain. With 3 vertices and 2 selected, only 1 would remain,
        // so the deletion is refused.
        if (vertices.Count - selectedIndices.Count < 2)
        {
            message = MessageResources.CannotDeleteVertex + StringResolver.ResolveString(-1973307195) + MessageResources.DeleteVertex_ProfileNeedsVertices;
            return false;
        }

        // The deletion is simulated on a copy in the same descending order, and the result is
        // validated before anything is changed.
        var remaining = vertices.ToList();
        var indices = selectedIndices.ToList();
        indices.Sort();
        indices.Reverse();
        int i, index;
        for (i = 0; i < indices.Count; i++)
        {
            index = indices[i];
            remaining.RemoveAt(index);
        }

        PathValidationError? error;
        bool valid = IsValidPath(remaining, out error);
        if (valid)
        {
            message = string.Empty;
            return valid;
        }

        // A self-intersection gets its own reason in the message; any other validation error gets
        // only the base message.
        if (error == PathValidationError.SelfIntersection)
        {
            message = MessageResources.CannotDeleteVertex + StringResolver.ResolveString(-1973307195) + MessageResources.DeleteVertex_ProfileSelfIntersect;
            return valid;
        }

        message = MessageResources.CannotDeleteVertex;
        return valid;
    }

    /// <summary>
    /// Reacts to changes of the edited layer's properties.
    /// </summary>
    private void OnLayerPropertiesChanged()
    {
        // Hiding the edited layer ends drawing mode instead of rebuilding.
        if (!layer.IsVisible)
        {
            ExitDrawing();
            return;
        }

        // The layer is re-read only for changes made while saveGuard is open; this class makes its
        // own saves inside saveGuard.CloseScope.
        if (saveGuard.IsOpen())
        {
            Rebuild();
        }
    }

    /// <summary>
    /// Drags the selected vertices, or updates the hovered vertex and the pending insertion point.
    /// </summary>
    private void OnSelectedMeasurementChanged(Measurement2? measurement)
    {
        // During a drag, the selected vertices follow the cursor. A null result from
        // ComputeDraggedPositions leaves them where they are.
        if (dragIndex != -1)
        {
            var positions = ComputeDraggedPositions(vertices, selectedIndices.ToList(), dragIndex);
            if (positions == null)
            {
                return;
            }

            foreach (var pair in positions)
            {
                vertices[pair.Key] = pair.Value;
                edgeColorizer.SetMarkerPosition(vertexPoints[pair.Key], pair.Value);
            }

            if (area != null)
            {
                edgeColorizer.SetFrames(area, BuildPath());
            }

            // Here validity only recolors the frames. Nothing is saved until TryEndDrag.
            SetValid(IsValidPath(vertices));
            return;
        }

        {
            // Hover is found by comparing each selected item's store with the vertex points by
            // reference. When several match, the last match wins.
            bool nothingHovered = true;
            foreach (var point in selectionState.GetSelectedList().Select(item => item.GetStore()).OfType<IPlottedItem>())
            {
                for (int i = 0; i < vertexPoints.Count; i++)
                {
                    if (vertexPoints[i] == point)
                    {
                        if (hoveredIndex != i)
                        {
                            SetHoveredIndex(i);
                        }

                        pendingVertex = null;
                        nothingHovered = false;
                    }
                }
            }

            // With no vertex hovered, valueResolver resolves a point on the layer's style near the
            // cursor, and that point becomes the pending insertion location.
            if (nothingHovered)
            {
                SetHoveredIndex(-1);
                pendingVertex = null;
                Vector32? cursor = selectionState.GetSelectedKfl();
                if (cursor.HasValue)
                {
                    Point2D? nearest = valueResolver.Resolve(layer.GetLayerStyle(), GeometryHelper.ToPoint2D(cursor.Value));
                    if (nearest.HasValue)
                    {
                        pendingVertex = selectionState.FindSelectedItem(nearest.Value);
                    }
                }
            }

            // The marker follows pendingVertex and is released when pendingVertex is null.
            UpdateInsertionMarker(pendingVertex);
        }
    }

    /// <summary>
    /// Each hover change recolors all vertex points.
    /// </summary>
    private void SetHoveredIndex(int index)
    {
        hoveredIndex = index;
        UpdateVertexColors();
    }

    private void EndDrag()
    {
        TryEndDrag();
    }

    private void BeginDrag()
    {
        TryBeginDrag();
    }

    /// <summary>
    /// Computes the new positions of the selected vertices while the dragged vertex follows the cursor.
    /// </summary>
    private IDictionary<int, Vector32> ComputeDraggedPositions(IReadOnlyList<Vector32> positions, IReadOnlyList<int> indices, int draggedIndex)
    {
        // The dragged vertex is placed exactly at the target. Every other selected vertex is
        // shifted by the offset between the dragged vertex's current position and the target, then
        // converted with FindSelectedItem.
        var origin = positions[draggedIndex];
        // Returns null when the base class has no previous location, so nothing moves.
        Vector32? target = GetPreviousLocation()?.GetFirst();
        if (!target.HasValue)
        {
            return null;
        }

        Vector2D offset = VectorExtensions2.ToPoint2(GeometryHelper.GetOffset(origin, target.Value));
        var result = new Dictionary<int, Vector32>();
        for (int i = 0; i < indices.Count; i++)
        {
            int index = indices[i];
            if (index == draggedIndex)
            {
                result.Add(index, target.Value);
            }
            else
            {
                Point2D moved = GeometryHelper.ToPoint2D(positions[index]) + offset;
                var vertex = selectionState.FindSelectedItem(moved);
                result.Add(index, vertex);
            }
        }

        return result;
    }

    /// <summary>
    /// Starts dragging the hovered vertex, updating the selection first.
    /// </summary>
    /// <returns>True when a drag was started.</returns>
    private bool TryBeginDrag()
    {
        // A drag starts only on a hovered vertex.
        if (hoveredIndex != -1)
        {
            // Any unfinished drag is ended first, so its revert or save happens before the
            // selection changes.
            TryEndDrag();
            canNavigate = false;
            // Ctrl without shift adds the hovered vertex to the selection, so the whole group is
            // dragged.
            if (GetIsCtrlHeld() && !GetIsShiftHeld())
            {
                if (!selectedIndices.Contains(hoveredIndex))
                {
                    var indices = selectedIndices.ToList();
                    indices.Add(hoveredIndex);
                    SetSelection(indices, hoveredIndex);
                    lastClickedIndex = hoveredIndex;
                }
            }
            else if (GetIsShiftHeld() && selectedIndices.Any())
            {
                if (!selectedIndices.Contains(hoveredIndex))
                {
                    int from = selectedIndices.Min();
                    int to = hoveredIndex;
                    // The range runs upward from the lower end, wrapping past the last vertex back
                    // to 0. Whether from and to are swapped depends on both the direction and
                    // GetIsCtrlHeld, so the same two vertices can select either the inner span or
                    // the wrapped span.
                    if ((to < from) == !GetIsCtrlHeld())
                    {
                        int swap = from;
                        from = to;
                        to = swap;
                    }

                    // Worked example with 6 vertices, lowest selected index 1 and hovered index 4:
                    // without ctrl there is no swap and the range is 1,2,3,4; with ctrl the ends
                    // are swapped and the range wraps to 4,5,0,1.
                    var range = new List<int>();
                    int index = from;
                    while (index != to)
                    {
                        range.Add(index);
                        index++;
                        if (index == vertices.Count)
                        {
                            index = 0;
                        }
                    }

                    range.Add(index);
                    SetSelection(range, hoveredIndex);
                    lastClickedIndex = hoveredIndex;
                }
            }
            else if (!selectedIndices.Contains(hoveredIndex))
            {
                SetSelection(new List<int> { hoveredIndex }, hoveredIndex);
                lastClickedIndex = hoveredIndex;
            }

            // The reverse setting is turned off for the drag, and TryEndDrag turns it on again.
            flightController.SetReverse(false);
            // The drag starts in the valid state, so its frames show the valid color.
            SetValid(true);
            dragIndex = hoveredIndex;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Switches editing to another layer.
    /// </summary>
    private void SwitchLayer(IStyledLayer newLayer)
    {
        // The old drag is ended and the old layer shown before switching. The new layer is then
        // hidden and rebuilt.
        TryEndDrag();
        UpdateInsertionMarker(null);
        SetLayerVisibility(true);
        layer = newLayer;
        SetLayerVisibility(false);
        Rebuild();
    }

    private List<Vector32> ReadLayerVertices()
    {
        // Every point of the layer is converted with ToVertex.
        return layer.GetLayerKind().Select(ToVertex).ToList();
    }

    /// <summary>
    /// Rebuilds the area and vertex drawings from the edited layer.
    /// </summary>
    private void Rebuild()
    {
        vertices.Clear();
        vertices.AddRange(ReadLayerVertices());
        if (area != null)
        {
            graphicsLayer.Visit(area);
            area = null;
        }

        // The area is drawn only when BuildPath gives a path, which is not the case for exactly
        // one vertex.
        var path = BuildPath();
        if (path != null)
        {
            area = drawingFactory.CreateArea(path, -0.8f, SurveyColors.ActiveTranslucent, LineThickness.Normal, true, true);
        }

        foreach (var point in vertexPoints)
        {
            graphicsLayer.Visit(point);
        }

        vertexPoints.Clear();
        // Each vertex gets a fresh locked point, keeping vertexPoints aligned with vertices.
        for (int i = 0; i < vertices.Count; i++)
        {
            var point = drawingFactory.CreatePoint(vertices[i], true, SurveyColors.Default, ColorValue.Outline, PointSymbolSize.Normal, true);
            vertexPoints.Add(point);
            drawingLayer.SetLocked(point, true);
        }

        if (vertices.Count > 1)
        {
            var filter = selectionFilterSource.GetFilter();
            // The earlier selection is restored only if the filter refers to this layer, holds a
            // selection and records the same point count as the layer now has. CreateSelection
            // stores that count, so a selection recorded before the count changed is dropped. The
            // anchor becomes the first stored index.
            if (filter != null && filter.SelectedItem == layer && filter.GetIndex() == vertices.Count && filter.GetSelectedIndices().Count > 0)
            {
                SetSelection(filter.GetSelectedIndices().ToList(), filter.GetSelectedIndices()[0]);
            }
            else
            {
                SetSelection(new List<int>(), -1);
            }
        }
        else if (vertices.Count == 1)
        {
            // With one vertex, index 0 is selected.
            SetSelection(new List<int> { 0 }, 0);
        }
        else
        {
            SetSelection(new List<int>(), -1);
        }

        // The hover and drag indices from before the rebuild no longer apply.
        PublishSingleSelection();
        hoveredIndex = -1;
        dragIndex = -1;
    }

    /// <summary>
    /// Replaces the selected vertices and remembers their positions.
    /// </summary>
    private void SetSelection(List<int> indices, int anchor)
    {
        // Every index must be valid in `vertices`, and the list must not repeat an index, because
        // Dictionary.Add throws on a duplicate key.
        selectedIndices.Clear();
        selectionOrigins.Clear();
        foreach (int index in indices)
        {
            selectedIndices.Add(index);
            selectionOrigins.Add(index, vertices[index]);
        }

        anchorIndex = anchor;
        PublishSingleSelection();
        UpdateVertexColors();
        // The filter records the layer, its point count and the selected indices; Rebuild reads
        // them back.
        selectionFilterSource.SetFilter(CreateSelection());
    }

    private void PublishSingleSelection()
    {
        // A position is published only when exactly one vertex is selected; otherwise null is
        // published.
        selectionFilterSource.SetSelection(GetSingleSelectedVertex(vertices, selectedIndices.ToList()));
    }

    private Vector32? GetSingleSelectedVertex(IReadOnlyList<Vector32> positions, IReadOnlyList<int> indices)
    {
        if (indices.Count != 1)
        {
            return null;
        }

        return positions[indices.First()];
    }

    private Selection2 CreateSelection()
    {
        return new Selection2(layer, layer.GetLayerKind().Count, selectedIndices.ToList());
    }

    /// <summary>
    /// Colors each vertex according to whether it is hovered or selected.
    /// </summary>
    private void UpdateVertexColors()
    {
        for (int i = 0; i < vertexPoints.Count; i++)
        {
            // Selection overrides hover: a selected vertex under the cursor gets the active color.
            var color = SurveyColors.Default;
            if (i == hoveredIndex)
            {
                color = SurveyColors.Accepted;
            }

            if (selectedIndices.Contains(i))
            {
                color = SurveyColors.Active;
            }

            edgeColorizer.SetMarkerColor(vertexPoints[i], color);
        }
    }

    private void SetLayerVisibility(bool visible)
    {
        // Acts only on a visible layer, so a layer that is hidden is never changed here.
        if (layer != null && layer.IsVisible)
        {
            itemVisibility.ApplyVisibility(layer, visible);
        }
    }

    /// <summary>
    /// Ends the current drag: reverts an invalid result or saves a moved vertex.
    /// </summary>
    /// <returns>True when a drag was in progress.</returns>
    private bool TryEndDrag()
    {
        if (dragIndex != -1)
        {
            // An invalid result restores every selected vertex from selectionOrigins and redraws
            // the area; nothing is saved in that case.
            if (!isValid)
            {
                foreach (var pair in selectionOrigins)
                {
                    vertices[pair.Key] = pair.Value;
                    edgeColorizer.SetMarkerPosition(vertexPoints[pair.Key], pair.Value);
                }

                if (area != null)
                {
                    edgeColorizer.SetFrames(area, BuildPath());
                }

                SetValid(true);
            }
            else if (vertices[dragIndex] != selectionOrigins[dragIndex])
            {
                var moved = vertices[dragIndex];
                using (saveGuard.CloseScope())
                {
                    using (itemList.DeferChanges())
                    {
                        SaveVertices();
                    }
                }

                pendingVertex = null;
                UpdateInsertionMarker(pendingVertex);
                selectionOrigins[dragIndex] = moved;
                foreach (int index in selectedIndices)
                {
                    selectionOrigins[index] = vertices[index];
                }
                PublishSingleSelection();
            }

            // Navigation and the reverse setting are restored whether the drag was reverted, saved
            // or unchanged.
            canNavigate = true;
            flightController.SetReverse(true);
            dragIndex = -1;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows, moves or removes the marker where a new vertex would be inserted.
    /// </summary>
    private void UpdateInsertionMarker(Vector32? location)
    {
        // Creates the marker when it is missing and a location is given. Moves it when both exist.
        // Releases it when it exists and the location is null.
        if (insertionMarker == null)
        {
            if (location.HasValue)
            {
                insertionMarker = drawingFactory.CreatePoint(location.Value, true, SurveyColors.Accepted, ColorValue.Outline, PointSymbolSize.Normal, true);
                drawingLayer.SetLocked(insertionMarker, true);
                return;
            }
        }
        else
        {
            if (location.HasValue)
            {
                edgeColorizer.SetMarkerPosition(insertionMarker, location.Value);
                return;
            }

            graphicsLayer.Visit(insertionMarker);
            insertionMarker = null;
        }
    }

    private bool IsValidPath(IList<Vector32> path)
    {
        PathValidationError? error;
        return IsValidPath(path, out error);
    }

    /// <summary>
    /// Checks that the path is a valid, non self-intersecting line.
    /// </summary>
    private bool IsValidPath(IList<Vector32> path, out PathValidationError? error)
    {
        // MakeValidPath must return one frame per vertex; a null result or a count that differs
        // means the path is reported as invalid.
        var frames = GeometryExtensions4.MakeValidPath(path.Select(vertex => GeometryHelper.ToPoint2D(vertex)));
        if (frames == null || frames.Count != path.Count)
        {
            error = PathValidationError.InvalidPath;
            return false;
        }

        var edges = GeometryExtensions4.GetEdges(frames).ToList();
        // All edges are added to the segment index, and then each edge is checked against it. Any
        // edge that finds a near site makes the path count as self-intersecting.
        var segmentIndex = new SegmentIndex2(50d, 250);
        edges.ForEach(edge => segmentIndex.AddSite(edge));
        foreach (var edge in edges)
        {
            if (segmentIndex.HasNearestSite(edge, false))
            {
                error = PathValidationError.SelfIntersection;
                return false;
            }
        }

        error = null;
        return true;
    }

    private void SetValid(bool valid)
    {
        // The frame color changes only when the validity actually changes: green for valid, red
        // for invalid.
        if (isValid != valid)
        {
            isValid = valid;
            if (area != null)
            {
                edgeColorizer.SetFramesColor(area, isValid ? Colors.Green : Colors.Red);
            }
        }
    }

    private void SaveVertices()
    {
        // The layer receives the MakeValidPath form of the current vertices through styleWriter.
        styleWriter.SetAreaGeometry(layer, GeometryExtensions4.MakeValidPath(vertices.Select(vertex => GeometryHelper.ToPoint2D(vertex))));
    }

    private ReadOnlyFrameList BuildPath()
    {
        // Exactly one vertex yields no path. Zero or two or more vertices are passed to WrapPath.
        if (vertices.Count == 1)
        {
            return null;
        }

        return GeometryExtensions4.WrapPath(vertices.Select(vertex => GeometryHelper.ToPoint2D(vertex)).ToList());
    }

    /// <summary>
    /// Follows a change of the selected tree items: switches layer or leaves editing.
    /// </summary>
    private void OnItemsChanged(IEnumerable<ITreeNode> items)
    {
        var nodes = items.ToList();
        // Any item change other than exactly this layer being selected resets selection, hover and
        // drag. Because dragIndex is cleared before SwitchLayer, its TryEndDrag call finds no drag
        // in progress.
        if (nodes.Count != 1 || nodes[0].SelectedItem != layer)
        {
            selectedIndices.Clear();
            hoveredIndex = -1;
            dragIndex = -1;
            flightController.SetReverse(true);
            if (nodes.Count == 1)
            {
                // A single selected styled layer is switched to. Any other case ends drawing mode.
                var newLayer = nodes[0].SelectedItem as IStyledLayer;
                if (newLayer != null)
                {
                    SwitchLayer(newLayer);
                    return;
                }
            }

            ExitDrawing();
        }
    }

    private void OnDragStarted(ObservableBoolean value)
    {
        BeginDrag();
    }

    private void OnDragEnded(ObservableBoolean value)
    {
        EndDrag();
    }

    private bool IsOwnLayerPayload(IPayloadReceiver receiver)
    {
        // Only property descriptors whose item context is the edited layer count.
        var descriptor = receiver as IPropertyDescriptor;
        if (descriptor == null)
        {
            return false;
        }

        return descriptor.GetItemContext() == layer;
    }

    private Vector32 ToVertex(Point2D point)
    {
        // Layer points and inserted locations are both converted through FindSelectedItem.
        return selectionState.FindSelectedItem(point);
    }
}
