/*
 * Edits the vertices of one map item (a closed boundary, an open line, a single point or a group
 * of plotted points) through drawings of its own: an outline, one marker per vertex and a marker
 * for inserting a vertex. Reload reads the vertices from the item, hides the item and builds the
 * drawings. Pointer hover, press, drag and release arrive through the subscribed streams and
 * change the shared `_vertices`, `_vertexMarkers`, `selectedIndices` and `_originalVertices`
 * state. Each change is checked by IsValidShape, and WriteGeometry writes it back to the item
 * inside a closed `_updateFlag` scope, so the change notification that the write causes does not
 * start a Reload. Subclasses supply how a drag moves vertices, how an inserted point becomes a
 * vertex, the selection anchor and the follow-up after an edit.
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
/// Subclasses decide how pointer movement turns into vertex positions (ComputeVertexUpdates), how
/// new vertices are built (CreateVertex), where the selection anchor is (GetSelectionAnchor) and
/// what happens after an edit (ApplyEdit); this base class owns selection, drawing and validation.
/// </summary>
internal abstract class SurveyPointEditor : SurveyMapViewModelBase
{
    private readonly ICurrentValueSource _currentValueSource;
    private readonly IFlightController _flightController;
    private readonly IDrawingFactory _drawingFactory;
    private readonly EdgeColorizer _edgeColorizer;
    private readonly GraphicsLayer _graphicsLayer;
    private readonly DrawingLayer _drawingLayer;
    private readonly ISelectionState _selectionState;
    private readonly ISelectionFilterSource _selectionFilterSource;
    private readonly IInputModeGuard _inputModeGuard;
    private readonly IObservableList _observableList;
    private readonly IStyleWriter _styleWriter;
    private readonly IChangeApplier _changeApplier;
    private readonly IItemVisibility _itemVisibility;
    private readonly IDirtyState _snappingState;
    private readonly IToastPresenter _toastPresenter;
    private readonly IDocumentModel _documentModel;
    /// <summary>
    /// Holds one marker per vertex, in the same order as `_vertices`; every insert or removal must
    /// change both lists at the same index, or marker updates by index go to the wrong marker.
    /// </summary>
    private readonly List<IPlottedItem> _vertexMarkers;
    private readonly List<Vector32> _vertices;
    private ITreeNode _editedNode;
    private bool _isValid;
    private IActiveSelectionView _outline;
    private IPlottedItem _insertionMarker;
    /// <summary>
    /// Index of the vertex whose marker the pointer is over, or -1; presses and clicks act on this
    /// index.
    /// </summary>
    private int _hoveredIndex;
    /// <summary>
    /// The vertex that keyboard stepping in MoveSelection moves away from; -1 means use the first
    /// selected index.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// The point on the outline under the pointer when no vertex marker is hovered; TryInsertVertex
    /// consumes it on click.
    /// </summary>
    private Vector32? _insertionPoint;
    /// <summary>
    /// Set when a drag starts; while it is set, each measurement that arrives more than 200 ms
    /// after that time calls OnDragStarted.
    /// </summary>
    private DateTime? _dragStartTime;
    protected abstract void OnDragStarted(Vector32 original);
    protected abstract void ApplyEdit();
    protected abstract Vector32 CreateVertex(Vector32 location);
    /// <summary>
    /// Returns a map from vertex index to new position for the current drag, or null to leave the
    /// vertices unchanged for this measurement.
    /// </summary>
    protected abstract IDictionary<int, Vector32> ComputeVertexUpdates(Measurement2? measurement, IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected, int dragIndex);
    protected abstract Vector32? GetSelectionAnchor(IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected);
    protected readonly HashSet<int> selectedIndices = new HashSet<int>();
    /// <summary>
    /// Positions of the selected vertices as captured by SelectIndices or by the last committed
    /// drag; EndDrag restores them when the dragged shape is invalid and compares against them to
    /// see whether the dragged vertex moved.
    /// </summary>
    private readonly IDictionary<int, Vector32> _originalVertices = new Dictionary<int, Vector32>();
    /// <summary>
    /// Closed while this editor writes geometry to the item; OnPayloadsChanged reloads only while
    /// it is open, so the editor's own writes do not rebuild its drawings.
    /// </summary>
    private readonly CriticalSectionFlag _updateFlag = new CriticalSectionFlag(true);
    /// <summary>
    /// False during a drag, which stops selection publishing and selection group updates until
    /// EndDrag sets it back.
    /// </summary>
    private bool _canUpdate = true;
    private int _dragIndex = -1;
    /// <summary>
    /// Set when a press already changed the selection for a vertex, so that the click which follows
    /// on that same vertex is consumed once instead of changing the selection again.
    /// </summary>
    private int _suppressedClickIndex = -1;

    public SurveyPointEditor(
        IServiceLocator serviceLocator,
        ITimedEventSource timedEvents,
        IFlightController flightController,
        IDrawingFactory drawingFactory,
        EdgeColorizer edgeColorizer,
        GraphicsLayer graphicsLayer,
        DrawingLayer drawingLayer,
        ISelectionState selectionState,
        ISelectionFilterSource selectionFilterSource,
        IInputModeGuard inputModeGuard,
        IObservableList observableList,
        IStyleWriter styleWriter,
        IChangeApplier changeApplier,
        IItemCollection3 itemCollection,
        IItemVisibility itemVisibility,
        IDirtyState snappingState,
        ITreeNode editedNode,
        IToastPresenter toastPresenter) : base(serviceLocator)
    {
        // The current value read from this source decides whether the detach, resume and update
        // steps also request an input mode.
        _currentValueSource = serviceLocator.GetCatalog();
        _flightController = flightController;
        _drawingFactory = drawingFactory;
        _edgeColorizer = edgeColorizer;
        _graphicsLayer = graphicsLayer;
        _drawingLayer = drawingLayer;
        _selectionState = selectionState;
        _selectionFilterSource = selectionFilterSource;
        _inputModeGuard = inputModeGuard;
        _observableList = observableList;
        _styleWriter = styleWriter;
        _changeApplier = changeApplier;
        _itemVisibility = itemVisibility;
        _snappingState = snappingState;
        _documentModel = serviceLocator.GetNotifier();
        _toastPresenter = toastPresenter;
        _editedNode = editedNode;
        _vertexMarkers = new List<IPlottedItem>();
        _vertices = new List<Vector32>();
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(timedEvents.StartedStream(), _ => OnStarted()));
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(timedEvents.CompletedStream(), _ => OnCompleted()));
        subscriptions.Add(new ObservableSubscription<Measurement2?>(selectionState.SelectedJnaStream(), OnMeasurementChanged));
        // Only payload changes whose property descriptor belongs to the edited item lead to
        // OnPayloadsChanged; unrelated edits elsewhere are filtered out here.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(
            observableList.ObserveChanges()
                .Where(payloads => payloads.Any(IsRelatedPayload))
                .Select(_ => ObservableBoolean.Default),
            _ => OnPayloadsChanged()));
        subscriptions.Add(new ObservableSubscription<IEnumerable<ITreeNode>>(itemCollection.GetItemChanges(), OnItemsChanged));
        subscriptions.Add(new ObservableSubscription<Vector32>(_selectionFilterSource.SelectionChanges(), OnSelectionLocationChanged));
        // Any state change of the selection filter selects every vertex.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(_selectionFilterSource.StateChanges(), _ => SelectAll()));
    }

    protected override bool ShouldClearSelection()
    {
        return false;
    }

    /// <summary>
    /// Returns false during a drag (see `_canUpdate`), so the drag does not publish selection
    /// changes.
    /// </summary>
    protected override bool CanPublishSelection()
    {
        return _canUpdate;
    }

    protected override bool CanUpdateSelectionGroup()
    {
        return _canUpdate;
    }

    protected override bool GetInitialSelection()
    {
        return false;
    }

    protected override bool IsGroupingEnabled()
    {
        return false;
    }

    protected override bool GetDefaultInputState()
    {
        return false;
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
        // Snapping follows the shared dirty-state switch, which DisposeCoreAsync also flips.
        return _snappingState.IsSnappingEnabled();
    }

    protected IReadOnlyList<Vector32> GetVertices()
    {
        return _vertices;
    }

    protected IReadOnlyCollection<int> GetSelectedIndices()
    {
        return selectedIndices;
    }

    /// <summary>
    /// Hides the original item first, so that only the editor's outline and markers show while
    /// Reload builds them.
    /// </summary>
    protected sealed override void OnListeningStarted()
    {
        SetItemVisibility(false);
        Reload();
    }

    /// <summary>
    /// Ending the drag without commit still writes a valid moved shape (only the normalization step
    /// is skipped); an invalid one is rolled back. Then the editor's drawings are passed to the
    /// graphics layer, the anchor is cleared and the item is shown again.
    /// </summary>
    protected sealed override void ResetDrawingState()
    {
        EndDrag(false);
        ApplyEdit();
        if (_outline != null)
        {
            _graphicsLayer.Visit(_outline);
            _outline = null;
        }
        foreach (IPlottedItem marker in _vertexMarkers)
        {
            _graphicsLayer.Visit(marker);
        }
        UpdateInsertionMarker(null);
        _selectionFilterSource.SetSelection(null);
        SetItemVisibility(true);
    }

    protected sealed override void OnExitDrawingMode()
    {
    }

    protected override bool CanExport(ExportPipeline pipeline)
    {
        // Export is allowed unless a drag is active and the pipeline writes to an item other
        // than the one being edited.
        bool notDragging = _dragIndex == -1;
        bool isEditedItem = ReferenceEquals(pipeline.GetWriter(), _editedNode.SelectedItem);
        return notDragging | isEditedItem;
    }

    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    /// <summary>
    /// Applied to the selected vertices when a drag is committed and to a single vertex moved
    /// through OnSelectionLocationChanged; the default returns the vertex as is.
    /// </summary>
    protected virtual Vector32 NormalizeVertex(Vector32 vertex)
    {
        return vertex;
    }

    /// <summary>
    /// Deletes the selected vertices and selects the vertex that now holds the lowest deleted index
    /// (see DeleteSelectedVertices).
    /// </summary>
    protected override Task InitializeCoreAsync()
    {
        DeleteSelectedVertices(true);
        return Task.CompletedTask;
    }

    protected override Task LoadCoreAsync()
    {
        // Deletes the selected vertices but selects the vertex one before the lowest deleted
        // index, clamped at 0.
        DeleteSelectedVertices(false);
        return Task.CompletedTask;
    }

    protected override Task HideCoreAsync()
    {
        SelectAll();
        return Task.CompletedTask;
    }

    protected override Task SuspendCoreAsync()
    {
        // Steps the selection one vertex back; CommitCoreAsync steps it one forward.
        MoveSelection(false);
        return Task.CompletedTask;
    }

    protected override Task CommitCoreAsync()
    {
        MoveSelection(true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// After the base publish, a click on the outline first tries to insert a vertex at
    /// `_insertionPoint`. If nothing was inserted and no vertex is hovered, the selection is
    /// cleared. A single point item has no outline, so clicks never change its selection here.
    /// </summary>
    protected override void PublishCurrentSelection()
    {
        base.PublishCurrentSelection();
        if (_outline != null)
        {
            if (!TryInsertVertex() && _hoveredIndex == -1)
            {
                SelectIndices(new List<int>(), -1);
            }
            // With Ctrl held, a click on a vertex toggles it within the existing selection;
            // otherwise the click replaces the selection with that one vertex.
            if (GetIsCtrlHeld())
            {
                if (_hoveredIndex != -1)
                {
                    // A press that already added or selected this vertex in TryBeginDrag set
                    // `_suppressedClickIndex`; consuming it here keeps the click from undoing that
                    // change. For example, a Ctrl press adds vertex 3, and without this check the
                    // click would remove it again.
                    if (_suppressedClickIndex == _hoveredIndex)
                    {
                        _suppressedClickIndex = -1;
                        return;
                    }
                    // Adding a vertex under Ctrl happens on press in TryBeginDrag; here a hovered
                    // vertex that is already selected is removed, and the hovered index becomes
                    // the current one in either case.
                    List<int> indices = selectedIndices.ToList();
                    if (selectedIndices.Contains(_hoveredIndex))
                    {
                        indices.Remove(_hoveredIndex);
                    }
                    SelectIndices(indices, _hoveredIndex);
                    return;
                }
            }
            else if (_hoveredIndex != -1)
            {
                if (_suppressedClickIndex == _hoveredIndex)
                {
                    _suppressedClickIndex = -1;
                    return;
                }
                SelectIndices(new List<int> { _hoveredIndex }, _hoveredIndex);
            }
        }
    }

    /// <summary>
    /// The set is made of the editor's own drawings (every vertex marker, plus the insertion marker
    /// and the outline when they exist), so selection in this mode reaches only those drawings.
    /// </summary>
    protected override HashSet<IFlagProvider2> CreateSelectionSet()
    {
        HashSet<IFlagProvider2> items = new HashSet<IFlagProvider2>();
        foreach (IPlottedItem marker in _vertexMarkers)
        {
            items.Add((IFlagProvider2)marker);
        }
        if (_insertionMarker != null)
        {
            items.Add((IFlagProvider2)_insertionMarker);
        }
        if (_outline != null)
        {
            items.Add((IFlagProvider2)_outline);
        }
        return items;
    }

    /// <summary>
    /// Applies the whole batch to a copy first and commits it only if the resulting shape passes
    /// IsValidShape; a rejected batch leaves the vertices, markers and item untouched. Keys must be
    /// existing indices.
    /// </summary>
    protected void ApplyVertexUpdates(IReadOnlyDictionary<int, Vector32> updates)
    {
        if (updates == null)
        {
            return;
        }
        List<Vector32> candidate = _vertices.ToList();
        foreach (KeyValuePair<int, Vector32> update in updates)
        {
            candidate[update.Key] = update.Value;
        }
        if (IsValidShape(candidate))
        {
            foreach (KeyValuePair<int, Vector32> update in updates)
            {
                _vertices[update.Key] = update.Value;
                _edgeColorizer.SetMarkerPosition(_vertexMarkers[update.Key], update.Value);
            }
            if (_outline != null)
            {
                _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
            }
            SetValidity(IsValidShape(_vertices));
            // The closed scope keeps the payload change caused by this write from triggering
            // Reload.
            using (_updateFlag.CloseScope())
            {
                WriteGeometry();
            }
        }
    }

    protected override Task DisposeCoreAsync()
    {
        // Flips the geometry-snapping switch rather than clearing it.
        _snappingState.SetSnappingEnabled(!_snappingState.IsSnappingEnabled());
        RefreshLocation();
        return base.DisposeCoreAsync();
    }

    /// <summary>
    /// After the base detach, the InterpolateZ mode is awaited only when the current value is not
    /// Disabled; StopCoreAsync awaits its mode unconditionally.
    /// </summary>
    protected override async Task DetachCoreAsync()
    {
        await base.DetachCoreAsync();
        if (_currentValueSource.GetCurrent() != LogCategory2.Disabled)
        {
            await _inputModeGuard.CanEnterMode(InputMode.InterpolateZ);
        }
    }

    protected override async Task StopCoreAsync()
    {
        await base.StopCoreAsync();
        await _inputModeGuard.CanEnterMode(InputMode.OnTerrainEditing);
    }

    protected override async Task ResumeCoreAsync()
    {
        await base.ResumeCoreAsync();
        if (_currentValueSource.GetCurrent() != LogCategory2.Disabled)
        {
            await _inputModeGuard.CanEnterMode(InputMode.XYEditing);
        }
    }

    protected override async Task UpdateCoreAsync()
    {
        await base.UpdateCoreAsync();
        if (_currentValueSource.GetCurrent() != LogCategory2.Disabled)
        {
            await _inputModeGuard.CanEnterMode(InputMode.ZEditing);
        }
    }

    /// <summary>
    /// Selects every index with 0 as the current one; with no vertices it does nothing.
    /// </summary>
    private void SelectAll()
    {
        if (_vertices.Any())
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < _vertices.Count; i++)
            {
                indices.Add(i);
            }
            SelectIndices(indices, 0);
        }
    }

    private bool IsValidShape(IList<Vector32> vertices)
    {
        VertexCheckResult? result;
        return IsValidShape(vertices, out result);
    }

    /// <summary>
    /// Runs checks in order and stops at the first that decides. The document model must accept the
    /// vertices. A single PointElement is then always valid. For a point symbol, the first vertex
    /// is valid if it still equals the first plotted item's geometry or is not in the symbol's
    /// layers. Lines and boundaries must survive ring or path building with the same vertex count
    /// and have no edge that the segment index reports as having a nearest site. `result` is null
    /// only when a line or boundary passes.
    /// </summary>
    private bool IsValidShape(IList<Vector32> vertices, out VertexCheckResult? result)
    {
        if (!_documentModel.CanInclude(vertices != null ? vertices.ToArray() : null))
        {
            result = VertexCheckResult.InvalidGeometry;
            return false;
        }
        if (_editedNode.SelectedItem is PointElement)
        {
            result = VertexCheckResult.SinglePoint;
            return true;
        }
        if (_editedNode.SelectedItem is IPointSymbol symbol)
        {
            Vector32 first = ((IPlottedItem)_editedNode.GetItems().First()).GetGeometry();
            Vector32 current = vertices[0];
            bool isValid = current == first || !symbol.GetLayers().Contains(current);
            result = VertexCheckResult.SymbolPoint;
            return isValid;
        }
        List<PointPair2> edges;
        // For a boundary, a ring that drops or merges vertices gives a different count, which is
        // treated as invalid.
        if (IsClosed())
        {
            ItemSequence ring = GeometryExtensions5.BuildRing(vertices);
            if (ring == null || ring.Count != vertices.Count)
            {
                result = VertexCheckResult.InvalidRing;
                return false;
            }
            edges = GeometryExtensions5.GetEdges(GeometryExtensions5.ToPolygon(ring)).ToList();
        }
        else
        {
            ItemList path = GeometryExtensions4.MakeValidRing(vertices);
            if (path == null || path.Count != vertices.Count)
            {
                result = VertexCheckResult.InvalidPath;
                return false;
            }
            edges = GeometryExtensions4.GetEdges(GeometryExtensions4.ToPath(path)).ToList();
        }
        SegmentIndex2 index = new SegmentIndex2(50d, 250);
        edges.ForEach(edge => index.AddSite(edge));
        // Every edge is first added to the index and then queried against it, so a query can find
        // another edge of the same shape.
        foreach (PointPair2 edge in edges)
        {
            if (index.HasNearestSite(edge, false))
            {
                result = VertexCheckResult.SelfIntersection;
                return false;
            }
        }
        result = null;
        return true;
    }

    /// <summary>
    /// Runs only with a selection and only when CanDeleteSelection allows it; otherwise a failure
    /// toast with the reason is shown and nothing changes.
    /// </summary>
    private void DeleteSelectedVertices(bool selectNext)
    {
        if (!selectedIndices.Any())
        {
            return;
        }
        string message;
        if (!CanDeleteSelection(out message))
        {
            _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
            return;
        }
        // Removing in descending index order keeps the lower indices still to be removed valid.
        // For example, with {1, 4} selected, vertex 4 is removed before vertex 1.
        List<int> indices = selectedIndices.ToList();
        indices.Sort();
        indices.Reverse();
        for (int i = 0; i < indices.Count; i++)
        {
            int index = indices[i];
            _vertices.RemoveAt(index);
            _graphicsLayer.Visit(_vertexMarkers[index]);
            _vertexMarkers.RemoveAt(index);
        }
        _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
        using (_updateFlag.CloseScope())
        {
            WriteGeometry();
        }
        // The last entry of the reversed list is the lowest deleted index. For example, deleting
        // {1, 4} from 6 vertices leaves 4, so `next` is min(3, 1) = 1, the vertex that followed
        // the deleted one; without selectNext it becomes 0.
        int next = Math.Min(_vertices.Count - 1, indices[indices.Count - 1]);
        if (!selectNext)
        {
            next = Math.Max(0, next - 1);
        }
        SelectIndices(new List<int> { next }, next);
        SetHoveredIndex(-1);
        _dragIndex = -1;
    }

    /// <summary>
    /// Visibility must be restored on the old node before `_editedNode` is reassigned, because
    /// SetItemVisibility reads the node from that field; the new node is then hidden and reloaded.
    /// </summary>
    private void SwitchNode(ITreeNode node)
    {
        EndDrag(false);
        UpdateInsertionMarker(null);
        SetItemVisibility(true);
        _editedNode = node;
        SetItemVisibility(false);
        Reload();
    }

    /// <summary>
    /// Acts only when the item reports itself as visible; the item types are tried in the same
    /// order as in ReadVertices and WriteGeometry, and any other type throws.
    /// </summary>
    private void SetItemVisibility(bool visible)
    {
        if (((IVisibleItem)_editedNode.SelectedItem).IsVisible)
        {
            if (_editedNode.SelectedItem is IStrokeStyleProvider stroke)
            {
                _itemVisibility.ApplyVisibility(stroke, visible);
                return;
            }
            if (_editedNode.SelectedItem is IStyledItem styled)
            {
                _itemVisibility.ApplyVisibility(styled, visible);
                return;
            }
            if (_editedNode.SelectedItem is PointElement point)
            {
                _itemVisibility.ApplyVisibility(point, visible);
                return;
            }
            if (_editedNode.SelectedItem is IPointSymbol symbol)
            {
                _itemVisibility.ApplyVisibility(symbol, _editedNode.GetItems().First(), visible);
                return;
            }
            throw new InvalidOperationException(StringResolver.ResolveString(-1973151310));
        }
    }

    /// <summary>
    /// A drag begins only when a vertex marker is hovered; otherwise the start event is ignored.
    /// </summary>
    private void OnStarted()
    {
        if (TryBeginDrag())
        {
            _dragStartTime = DateTime.Now;
        }
    }

    /// <summary>
    /// ApplyEdit runs only when a drag was actually active and has now been ended with commit.
    /// </summary>
    private void OnCompleted()
    {
        if (EndDrag(true))
        {
            _dragStartTime = null;
            ApplyEdit();
        }
    }

    /// <summary>
    /// An item that became hidden ends drawing mode. Otherwise only changes made outside this
    /// editor rebuild the drawings, because its own writes run with `_updateFlag` closed.
    /// </summary>
    private void OnPayloadsChanged()
    {
        if (!((IVisibleItem)_editedNode.SelectedItem).IsVisible)
        {
            ExitDrawing();
            return;
        }
        if (_updateFlag.IsOpen())
        {
            Reload();
        }
    }

    /// <summary>
    /// Any selection other than exactly one node containing the edited node resets the selection,
    /// hover and drag state. A single special node takes over as the edited node; anything else
    /// ends drawing mode.
    /// </summary>
    private void OnItemsChanged(IEnumerable<ITreeNode> items)
    {
        List<ITreeNode> nodes = items.ToList();
        if (nodes.Count != 1 || !nodes[0].ContainsNode(_editedNode))
        {
            selectedIndices.Clear();
            _hoveredIndex = -1;
            _dragIndex = -1;
            _flightController.SetReverse(true);
            if (nodes.Count == 1)
            {
                if (SelectionRules.IsSpecialSelection(nodes[0]))
                {
                    SwitchNode(nodes[0]);
                    return;
                }
            }
            ExitDrawing();
        }
    }

    /// <summary>
    /// Each item type maps to a vertex list: a stroke-style provider gives its closed ring, a
    /// styled item its line, a PointElement its one location and a point symbol one vertex per
    /// plotted item. Any other type throws.
    /// </summary>
    private List<Vector32> ReadVertices()
    {
        if (_editedNode.SelectedItem is IStrokeStyleProvider stroke)
        {
            return stroke.GetStrokeStyle().ToList();
        }
        if (_editedNode.SelectedItem is IStyledItem styled)
        {
            return styled.GetStyle().ToList();
        }
        if (_editedNode.SelectedItem is PointElement point)
        {
            return new List<Vector32> { point.GetLocation() };
        }
        if (_editedNode.SelectedItem is IPointSymbol)
        {
            return _editedNode.GetItems().OfType<IPlottedItem>().Select(item => item.GetGeometry()).ToList();
        }
        throw new Exception(StringResolver.ResolveString(-1973151475));
    }

    /// <summary>
    /// Mirrors ReadVertices: the vertices are rebuilt into a ring, a line, one point or per-item
    /// positions and written to the item. Every caller wraps this in a closed `_updateFlag` scope.
    /// </summary>
    private void WriteGeometry()
    {
        if (_editedNode.SelectedItem is IStrokeStyleProvider stroke)
        {
            _styleWriter.SetCircleGeometry(stroke, GeometryExtensions5.BuildRing(_vertices));
            return;
        }
        if (_editedNode.SelectedItem is IStyledItem styled)
        {
            _styleWriter.SetLineGeometry(styled, GeometryExtensions4.MakeValidRing(_vertices));
            return;
        }
        if (_editedNode.SelectedItem is PointElement point)
        {
            _styleWriter.SetGeometry(point, _vertices[0]);
            return;
        }
        if (_editedNode.SelectedItem is IPointSymbol symbol)
        {
            _styleWriter.SetPolylineItems(symbol, _editedNode.GetItems().OfType<IPlottedItem>().ToList(), _vertices.ToList());
            return;
        }
        throw new Exception(StringResolver.ResolveString(-1973150995));
    }

    /// <summary>
    /// Rebuilds everything from the item. The vertices are read again, and the old outline and
    /// markers are discarded and recreated as locked drawings. The outline exists only with more
    /// than one vertex.
    /// </summary>
    private void Reload()
    {
        _vertices.Clear();
        _vertices.AddRange(ReadVertices());
        if (_outline != null)
        {
            _graphicsLayer.Visit(_outline);
            _outline = null;
        }
        ItemList path = BuildOutlinePath();
        if (path != null)
        {
            _outline = _drawingFactory.CreateLine(path, true, SurveyColors.Default, LineThickness.Normal, true);
            _drawingLayer.SetLocked(_outline, true);
        }
        foreach (IPlottedItem marker in _vertexMarkers)
        {
            _graphicsLayer.Visit(marker);
        }
        _vertexMarkers.Clear();
        for (int i = 0; i < _vertices.Count; i++)
        {
            IPlottedItem marker = _drawingFactory.CreatePoint(_vertices[i], true, SurveyColors.Default, ColorValue.Filled, PointSymbolSize.Normal, true);
            _vertexMarkers.Add(marker);
            _drawingLayer.SetLocked(marker, true);
        }
        // The previous selection is restored only if the filter still points at the same item,
        // records the same vertex count and has indices; a different count means the stored
        // indices could be stale, so the selection is cleared instead.
        if (_vertices.Count > 1)
        {
            Selection2 filter = _selectionFilterSource.GetFilter();
            if (filter != null
                && ReferenceEquals(filter.SelectedItem, _editedNode?.SelectedItem)
                && filter.GetIndex() == _vertices.Count
                && filter.GetSelectedIndices().Count > 0)
            {
                SelectIndices(filter.GetSelectedIndices().ToList(), filter.GetSelectedIndices()[0]);
            }
            else
            {
                SelectIndices(new List<int>(), -1);
            }
        }
        else
        {
            // A single vertex is always selected, so a point item can be moved at once.
            SelectIndices(new List<int> { 0 }, 0);
        }
        PublishAnchor();
        _hoveredIndex = -1;
        _dragIndex = -1;
    }

    /// <summary>
    /// Steps from the current vertex (or the first selected one) with no wrap-around for open
    /// lines. For example, with 5 vertices and current index 4, stepping forward gives 0 on a
    /// boundary but stays at 4 on a line; with nothing selected the index is 0.
    /// </summary>
    private void MoveSelection(bool next)
    {
        int index = 0;
        if (selectedIndices.Any())
        {
            int current = _currentIndex == -1 ? selectedIndices.First() : _currentIndex;
            index = next ? current + 1 : current - 1;
            if (index < 0)
            {
                index = IsClosed() ? _vertices.Count - 1 : 0;
            }
            else if (index >= _vertices.Count)
            {
                index = IsClosed() ? 0 : _vertices.Count - 1;
            }
        }
        // With Shift held, stepping onto a vertex that is already selected drops the current one
        // from the selection; stepping onto an unselected vertex adds it.
        if (GetIsShiftHeld())
        {
            if (selectedIndices.Contains(index))
            {
                HashSet<int> remaining = new HashSet<int>(selectedIndices);
                if (remaining.Contains(_currentIndex))
                {
                    remaining.Remove(_currentIndex);
                }
                SelectIndices(remaining.ToList(), index);
                return;
            }
            List<int> extended = selectedIndices.ToList();
            extended.Add(index);
            SelectIndices(extended, index);
            return;
        }
        SelectIndices(new List<int> { index }, index);
    }

    /// <summary>
    /// A boundary must keep at least 3 vertices and any shape at least 2, so a single point can
    /// never lose its vertex. For example, deleting 2 of 4 boundary vertices leaves 2 and is
    /// refused. The remaining shape must also pass IsValidShape; a self-intersection gets its own
    /// message, and other failures get the general one.
    /// </summary>
    private bool CanDeleteSelection(out string message)
    {
        int remaining = _vertices.Count - selectedIndices.Count;
        if (remaining < 3)
        {
            if (IsClosed())
            {
                message = MessageResources.CannotDeleteVertex + StringResolver.ResolveString(-1973307195) + MessageResources.DeleteVertex_BoundaryNeedsVertices;
                return false;
            }
        }
        if (remaining < 2)
        {
            message = MessageResources.CannotDeleteVertex + StringResolver.ResolveString(-1973307195) + MessageResources.DeleteVertex_PolylineNeedsVertices;
            return false;
        }
        List<Vector32> candidate = _vertices.ToList();
        List<int> indices = selectedIndices.ToList();
        indices.Sort();
        indices.Reverse();
        for (int i = 0; i < indices.Count; i++)
        {
            candidate.RemoveAt(indices[i]);
        }
        VertexCheckResult? result;
        bool isValid = IsValidShape(candidate, out result);
        if (isValid)
        {
            message = string.Empty;
            return isValid;
        }
        if (result == VertexCheckResult.SelfIntersection)
        {
            message = MessageResources.CannotDeleteVertex + StringResolver.ResolveString(-1973307195) + MessageResources.DeleteVertex_SelfIntersect;
            return isValid;
        }
        message = MessageResources.CannotDeleteVertex;
        return isValid;
    }

    /// <summary>
    /// During a drag, the subclass's updates are applied without a validity gate; only the outline
    /// color shows validity, and EndDrag rolls back an invalid shape. Outside a drag, this works
    /// out which vertex marker or outline point is under the pointer.
    /// </summary>
    private void OnMeasurementChanged(Measurement2? measurement)
    {
        if (_dragIndex != -1)
        {
            if (_dragStartTime.HasValue)
            {
                TimeSpan elapsed = DateTime.Now - _dragStartTime.Value;
                if (elapsed.TotalMilliseconds > 200)
                {
                    OnDragStarted(_originalVertices[_dragIndex]);
                }
            }
            IDictionary<int, Vector32> updates = ComputeVertexUpdates(measurement, _vertices, selectedIndices.ToList(), _dragIndex);
            if (updates == null)
            {
                return;
            }
            foreach (KeyValuePair<int, Vector32> update in updates)
            {
                _vertices[update.Key] = update.Value;
                _edgeColorizer.SetMarkerPosition(_vertexMarkers[update.Key], update.Value);
            }
            if (_outline != null)
            {
                _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
            }
            SetValidity(IsValidShape(_vertices));
            return;
        }
        bool noneHovered = true;
        // A hovered marker takes priority: when one matches, the insertion point is cleared, so
        // the insertion marker disappears.
        foreach (IPlottedItem marker in _selectionState.GetSelectedList().Select(item => item.GetStore()).OfType<IPlottedItem>())
        {
            for (int i = 0; i < _vertexMarkers.Count; i++)
            {
                if (_vertexMarkers[i] == marker)
                {
                    if (_hoveredIndex != i)
                    {
                        SetHoveredIndex(i);
                    }
                    _insertionPoint = null;
                    noneHovered = false;
                }
            }
        }
        if (noneHovered)
        {
            SetHoveredIndex(-1);
            // With no marker hovered, the insertion point is taken from the outline's entry in the
            // selection list; if the outline is not there, it stays null.
            IReadOnlyList<ISelectableItem> selected = _selectionState.GetSelectedList();
            _insertionPoint = null;
            foreach (ISelectableItem item in selected)
            {
                if (item.GetStore() == _outline)
                {
                    _insertionPoint = item.GetConverter();
                    break;
                }
            }
        }
        UpdateInsertionMarker(_insertionPoint);
    }

    /// <summary>
    /// Starts a drag on the hovered vertex, adjusting the selection according to the modifier keys.
    /// `_originalVertices` is refreshed only when SelectIndices runs; pressing an already selected
    /// vertex without modifiers keeps the earlier baseline.
    /// </summary>
    private bool TryBeginDrag()
    {
        if (_hoveredIndex != -1)
        {
            // Any drag still open is ended first without commit, so its rollback or write happens
            // before a new one starts.
            EndDrag(false);
            _canUpdate = false;
            if (GetIsCtrlHeld() && !GetIsShiftHeld())
            {
                if (!selectedIndices.Contains(_hoveredIndex))
                {
                    List<int> indices = selectedIndices.ToList();
                    indices.Add(_hoveredIndex);
                    SelectIndices(indices, _hoveredIndex);
                    _suppressedClickIndex = _hoveredIndex;
                }
            }
            else if (GetIsShiftHeld() && selectedIndices.Any())
            {
                // A press with Shift held extends the selection as a run of consecutive indices,
                // wrapping at the end for closed shapes. On a boundary, the shorter way round is
                // taken unless Ctrl flips the choice.
                if (!selectedIndices.Contains(_hoveredIndex))
                {
                    int from = selectedIndices.Min();
                    int to = _hoveredIndex;
                    if (_editedNode.SelectedItem is IStyledItem)
                    {
                        // For a line, the Ctrl key decides whether the run goes from the
                        // lowest selected index up to the pressed vertex or the other way round.
                        if ((to < from) == !GetIsCtrlHeld())
                        {
                            int swap = from;
                            from = to;
                            to = swap;
                        }
                    }
                    else if (_editedNode.SelectedItem is IStrokeStyleProvider)
                    {
                        if (to < from)
                        {
                            int swap = from;
                            from = to;
                            to = swap;
                        }
                        // For a boundary, the run is reversed when its length is more than half
                        // the vertex count (or not more, with Ctrl held), so it goes the other way
                        // around the ring. For example, with 10 vertices, going from 1 to 8 (a gap
                        // of 7) is reversed to run 8, 9, 0, 1.
                        if ((to - from > _vertices.Count / 2) == !GetIsCtrlHeld())
                        {
                            int swap = from;
                            from = to;
                            to = swap;
                        }
                    }
                    // Walks forward from `from` to `to` inclusive, wrapping to 0 after the last
                    // index. For example, with 6 vertices, going from 4 to 1 gives 4, 5, 0, 1. The
                    // run replaces the previous selection.
                    List<int> range = new List<int>();
                    int index = from;
                    while (index != to)
                    {
                        range.Add(index);
                        index++;
                        if (index == _vertices.Count)
                        {
                            index = 0;
                        }
                    }
                    range.Add(index);
                    SelectIndices(range, _hoveredIndex);
                    _suppressedClickIndex = _hoveredIndex;
                }
            }
            else if (!selectedIndices.Contains(_hoveredIndex))
            {
                SelectIndices(new List<int> { _hoveredIndex }, _hoveredIndex);
                _suppressedClickIndex = _hoveredIndex;
            }
            _flightController.SetReverse(false);
            // A drag starts out marked valid, so the outline begins green.
            SetValidity(true);
            _dragIndex = _hoveredIndex;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns whether a drag was active. An invalid shape is rolled back to `_originalVertices`. A
    /// valid shape whose dragged vertex moved is written to the item, with normalization and
    /// revalidation only on commit. The drag state is always reset afterwards.
    /// </summary>
    private bool EndDrag(bool commit)
    {
        if (_dragIndex != -1)
        {
            if (!_isValid)
            {
                foreach (KeyValuePair<int, Vector32> original in _originalVertices)
                {
                    _vertices[original.Key] = original.Value;
                    _edgeColorizer.SetMarkerPosition(_vertexMarkers[original.Key], original.Value);
                }
                if (_outline != null)
                {
                    _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
                }
                SetValidity(true);
            }
            else if (_vertices[_dragIndex] != _originalVertices[_dragIndex])
            {
                if (commit)
                {
                    foreach (int index in selectedIndices)
                    {
                        _vertices[index] = NormalizeVertex(_vertices[index]);
                        _edgeColorizer.SetMarkerPosition(_vertexMarkers[index], _vertices[index]);
                    }
                    if (_outline != null)
                    {
                        _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
                    }
                    bool isValid = IsValidShape(_vertices);
                    SetValidity(isValid);
                }
                Vector32 dragged = _vertices[_dragIndex];
                // Deferring list changes groups the geometry write and the follow-up to the
                // previous location into one batch of notifications, and the closed flag keeps
                // that batch from triggering Reload.
                using (_updateFlag.CloseScope())
                {
                    using (_observableList.DeferChanges())
                    {
                        WriteGeometry();
                        ApplyToPreviousLocation(dragged);
                    }
                }
                _insertionPoint = null;
                UpdateInsertionMarker(_insertionPoint);
                // The new positions become the baseline, so a later invalid drag rolls back only
                // to here.
                foreach (int index in selectedIndices)
                {
                    _originalVertices[index] = _vertices[index];
                }
                PublishAnchor();
            }
            _canUpdate = true;
            _flightController.SetReverse(true);
            _dragIndex = -1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces the selection and snapshots each selected position as the rollback baseline. Every
    /// index must exist in `_vertices`, and a repeated index makes the dictionary Add throw.
    /// </summary>
    private void SelectIndices(List<int> indices, int current)
    {
        selectedIndices.Clear();
        _originalVertices.Clear();
        foreach (int index in indices)
        {
            selectedIndices.Add(index);
            _originalVertices.Add(index, _vertices[index]);
        }
        _currentIndex = current;
        PublishAnchor();
        UpdateMarkerColors();
        _selectionFilterSource.SetFilter(BuildFilter());
    }

    private void PublishAnchor()
    {
        // The anchor is recomputed by the subclass from the current vertices and selection on
        // every selection change.
        _selectionFilterSource.SetSelection(GetSelectionAnchor(_vertices, selectedIndices.ToList()));
    }

    private void SetHoveredIndex(int index)
    {
        _hoveredIndex = index;
        UpdateMarkerColors();
    }

    /// <summary>
    /// Selected wins over hovered: a vertex that is both gets the active color, and a hovered
    /// unselected vertex gets the accepted color.
    /// </summary>
    private void UpdateMarkerColors()
    {
        for (int i = 0; i < _vertexMarkers.Count; i++)
        {
            Color color = SurveyColors.Default;
            if (i == _hoveredIndex)
            {
                color = SurveyColors.Accepted;
            }
            if (selectedIndices.Contains(i))
            {
                color = SurveyColors.Active;
            }
            _edgeColorizer.SetMarkerColor(_vertexMarkers[i], color);
        }
    }

    /// <summary>
    /// Only lines and boundaries produce a filter; it records the item, its vertex count and the
    /// selection, which Reload compares later. Other item types give null.
    /// </summary>
    private Selection2 BuildFilter()
    {
        if (_editedNode.SelectedItem is IStyledItem styled)
        {
            return new Selection2(styled, styled.GetStyle().Count, selectedIndices.ToList());
        }
        if (_editedNode.SelectedItem is IStrokeStyleProvider stroke)
        {
            return new Selection2(stroke, stroke.GetStrokeStyle().Count, selectedIndices.ToList());
        }
        return null;
    }

    /// <summary>
    /// Handles four cases: creates the marker when there is none and a location is given; moves the
    /// existing marker; discards it when the location is null; does nothing when there is neither.
    /// </summary>
    private void UpdateInsertionMarker(Vector32? location)
    {
        if (_insertionMarker == null)
        {
            if (location.HasValue)
            {
                _insertionMarker = _drawingFactory.CreatePoint(location.Value, true, SurveyColors.Accepted, ColorValue.Filled, PointSymbolSize.Normal, true);
                _drawingLayer.SetLocked(_insertionMarker, true);
                return;
            }
        }
        else
        {
            if (location.HasValue)
            {
                _edgeColorizer.SetMarkerPosition(_insertionMarker, location.Value);
                return;
            }
            _graphicsLayer.Visit(_insertionMarker);
            _insertionMarker = null;
        }
    }

    /// <summary>
    /// Finds the edge nearest to the location and returns the index just after the edge's start. A
    /// boundary also checks the closing edge from the last vertex to vertex 0. For example, on a
    /// 4-vertex boundary the closing edge 3→0 gives 4 (appended at the end); on a line, edge 1→2
    /// gives 2. Zero-length edges are skipped.
    /// </summary>
    private int? FindInsertionIndex(Vector32 location)
    {
        int previous = IsClosed() ? _vertices.Count - 1 : 0;
        int current = IsClosed() ? 0 : 1;
        double closestDistance = double.MaxValue;
        int closestIndex = -1;
        LineSegment closestSegment = new LineSegment(Vector32.GetZero(), new Vector32(1d, 1d, 1d));
        for (; current < _vertices.Count; current++)
        {
            Vector32 start = _vertices[previous];
            Vector32 end = _vertices[current];
            if (start != end)
            {
                LineSegment segment = new LineSegment(start, end);
                Vector32 projected = GeometryExtensions3.ProjectPoint3D(segment, location, true);
                double distance = GeometryHelper.Distance(location, projected);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = previous;
                    closestSegment = segment;
                }
            }
            previous = current;
        }
        // A location that coincides with an end of the nearest edge would duplicate an existing
        // vertex, so no index is returned.
        if (closestSegment.start == location || closestSegment.end == location)
        {
            return null;
        }
        return closestIndex + 1;
    }

    /// <summary>
    /// The outline is recolored only when validity actually changes: green when valid, red when
    /// not.
    /// </summary>
    private void SetValidity(bool isValid)
    {
        if (_isValid != isValid)
        {
            _isValid = isValid;
            if (_outline != null)
            {
                _edgeColorizer.SetBoundaryColor(_outline, _isValid ? Colors.Green : Colors.Red);
            }
        }
    }

    /// <summary>
    /// Only stroke-style providers are treated as closed rings; this decides wrap-around, outline
    /// closing and the deletion minimum.
    /// </summary>
    private bool IsClosed()
    {
        return _editedNode.SelectedItem is IStrokeStyleProvider;
    }

    private bool TryInsertVertex()
    {
        if (_insertionPoint.HasValue)
        {
            Vector32 location = _insertionPoint.Value;
            int? index = FindInsertionIndex(location);
            if (!index.HasValue)
            {
                return false;
            }
            // The subclass turns the outline point into a vertex. The item is written before the
            // marker is created, and the marker is then inserted at the same index so the two
            // lists stay aligned.
            Vector32 vertex = CreateVertex(location);
            _vertices.Insert(index.Value, vertex);
            using (_updateFlag.CloseScope())
            {
                using (_observableList.DeferChanges())
                {
                    WriteGeometry();
                    ApplyToPreviousLocation(vertex);
                }
            }
            _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
            IPlottedItem marker = _drawingFactory.CreatePoint(vertex, true, SurveyColors.Default, ColorValue.Filled, PointSymbolSize.Normal, true);
            _drawingLayer.SetLocked(marker, true);
            _vertexMarkers.Insert(index.Value, marker);
            SelectIndices(new List<int> { index.Value }, index.Value);
            _insertionPoint = null;
            if (_insertionMarker != null)
            {
                _graphicsLayer.Visit(_insertionMarker);
                _insertionMarker = null;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// With exactly one vertex selected, the location is normalized and used only if the resulting
    /// shape is valid, and it is written when valid or when it is the only vertex. With several
    /// selected, only Z is taken and nothing is validated; for example, vertex (10, 20, 5) and
    /// location (0, 0, 12) give (10, 20, 12).
    /// </summary>
    private void OnSelectionLocationChanged(Vector32 location)
    {
        if (selectedIndices.Count == 1)
        {
            int index = selectedIndices.First();
            location = NormalizeVertex(location);
            List<Vector32> candidate = _vertices.ToList();
            candidate[index] = location;
            if (IsValidShape(candidate))
            {
                _vertices[index] = location;
                if (_outline != null)
                {
                    _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
                }
                _edgeColorizer.SetMarkerPosition(_vertexMarkers[index], location);
                SetValidity(IsValidShape(_vertices));
                if (_isValid || _vertices.Count == 1)
                {
                    using (_updateFlag.CloseScope())
                    {
                        WriteGeometry();
                    }
                }
            }
        }
        else
        {
            foreach (int index in selectedIndices)
            {
                Vector32 vertex = _vertices[index];
                Vector32 moved = new Vector32(vertex.X, vertex.Y, location.Z);
                _vertices[index] = moved;
                _edgeColorizer.SetMarkerPosition(_vertexMarkers[index], moved);
            }
            if (_outline != null)
            {
                _edgeColorizer.SetBoundaryPoints(_outline, BuildOutlinePath());
            }
            using (_updateFlag.CloseScope())
            {
                WriteGeometry();
            }
        }
    }

    /// <summary>
    /// A single vertex has no outline. A boundary repeats its first point to close the path; for
    /// example, A, B, C becomes A, B, C, A.
    /// </summary>
    private ItemList BuildOutlinePath()
    {
        if (_vertices.Count == 1)
        {
            return null;
        }
        List<Vector32> points = _vertices.ToList();
        if (IsClosed())
        {
            points.Add(points[0]);
        }
        return new ItemList(points);
    }

    /// <summary>
    /// Acts only when the base class's previous location has a second part, its first part equals
    /// the given location and that second part uses the Custom color scheme; only then is an
    /// insertion visitor sent to that part's writer.
    /// </summary>
    private void ApplyToPreviousLocation(Vector32 location)
    {
        if (GetPreviousLocation() != null
            && GetPreviousLocation().GetSecond() != null
            && GetPreviousLocation().GetFirst() == location
            && GetPreviousLocation().GetSecond().GetOptions() == ColorScheme.Custom)
        {
            IPropertyProvider provider = GetPreviousLocation().GetSecond().GetWriter();
            provider.Accept(new ItemInsertionVisitor(_styleWriter, location));
        }
    }

    /// <summary>
    /// Matches by reference only on property descriptors; any other payload type is treated as
    /// unrelated.
    /// </summary>
    private bool IsRelatedPayload(IPayloadReceiver payload)
    {
        if (payload is IPropertyDescriptor descriptor)
        {
            return ReferenceEquals(descriptor.GetItemContext(), _editedNode.SelectedItem);
        }
        return false;
    }
}
