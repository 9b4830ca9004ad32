/*
 * Lets the user flip or remove edges of one surface's triangulated mesh by drawing each mesh edge
 * as its own selectable line. When listening starts, LoadSurface hides the surface, copies its Tin
 * and builds one line object per edge, kept in two dictionaries that map each normalized segment
 * to its line object and back. Selection events record and highlight one edge, and group
 * selections are collected from the selection groups; both are sent to ApplyEdit, which dispatches
 * on the current edit mode. After each edit, the new mesh is written back to the surface and
 * SyncEdgeObjects adds and removes line objects so they match the mesh again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Common;

// ==============================================================================================================================================
// This class is the service to flip and delete edges in triangular surfaces.
// ==============================================================================================================================================
internal sealed class TinEditingController : SurveyMapViewModelBase
{
    // ==========================================================================================================================================
    // FIELDS
    // ==========================================================================================================================================

    private readonly ICurrentValueSource _currentValueSource;
    private readonly IDrawingFactory _drawingFactory;
    private readonly EdgeColorizer _edgeColorizer;
    private readonly GraphicsLayer _graphicsLayer;
    private readonly DrawingLayer _drawingLayer;
    private readonly IObservableList _styleUpdateLockService;
    private readonly IItemFactory _itemFactory;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemVisibility _itemVisibility;
    private readonly IEditModeStore _modeService;
    private readonly IToastPresenter _toastPresenter;
    /// <summary>
    /// RefreshSurface reloads only while this flag is open; RemoveEdges and FlipEdge close it while
    /// they write the surface, so their own change notifications do not trigger a reload.
    /// </summary>
    private readonly CriticalSectionFlag _criticalSection = new CriticalSectionFlag(true);

    /// <summary>
    /// The surface being edited; its Tin is the source of the mesh, and edits are written back to
    /// it.
    /// </summary>
    private IMarkerStyle _surface = default!;
    /// <summary>
    /// The working mesh; it is null until LoadSurface runs, so the edit paths assume listening has
    /// started.
    /// </summary>
    private Surface2? _meshModel;
    /// <summary>
    /// Keys are normalized segments, so mesh edges must be normalized before lookup to match them.
    /// </summary>
    private System.Collections.Generic.IDictionary<LineSegment, IActiveSelectionView> _edgeObjects = new System.Collections.Generic.Dictionary<LineSegment, IActiveSelectionView>();
    /// <summary>
    /// The inverse of _edgeObjects; the two maps are always added to, removed from and cleared
    /// together.
    /// </summary>
    private System.Collections.Generic.IDictionary<IActiveSelectionView, LineSegment> _edgesByObject = new System.Collections.Generic.Dictionary<IActiveSelectionView, LineSegment>();
    /// <summary>
    /// The single edge picked by the last selection change; PublishCurrentSelection acts on it, and
    /// edits clear it when they delete its line object.
    /// </summary>
    private IActiveSelectionView? _selectedEdgeObject;

    // ==========================================================================================================================================
    // CONSTRUCTORS
    // ==========================================================================================================================================

    /// <summary>
    /// Initializes a new instance.
    /// </summary>
    public TinEditingController(ICurrentValueSource currentValueSource, IServiceLocator serviceLocator, IDrawingFactory drawingFactory, EdgeColorizer edgeColorizer, GraphicsLayer graphicsLayer, DrawingLayer drawingLayer, IObservableList styleUpdateLockService, IItemFactory itemFactory, IStyleWriter styleWriter, IItemVisibility itemVisibility, IEditModeStore modeService, IToastPresenter toastPresenter, IMarkerStyle surface) : base(serviceLocator)
    {
        _currentValueSource = currentValueSource;
        _drawingFactory = drawingFactory;
        _edgeColorizer = edgeColorizer;
        _graphicsLayer = graphicsLayer;
        _drawingLayer = drawingLayer;
        _styleUpdateLockService = styleUpdateLockService;
        _itemFactory = itemFactory;
        _styleWriter = styleWriter;
        _itemVisibility = itemVisibility;
        _modeService = modeService;
        _toastPresenter = toastPresenter;

        // Each edit-mode change reconfigures the base services, because the page key and initial
        // selection both depend on the mode.
        _modeService.ObserveEditMode().Subscribe(mode => ConfigureServices());
        // The payload is replaced by ObservableBoolean.Default, so only the fact that some
        // operation touched this surface reaches OnSurfaceItemsChanged.
        subscriptions.Add(new ObservableSubscription<ObservableBoolean>(serviceLocator.GetFilter().GetProjectItemOperations()
                .Where(ContainsSurface)
                .Select(items => ObservableBoolean.Default), OnSurfaceItemsChanged));
        // Selection changes drive which edge is highlighted and stored in _selectedEdgeObject.
        subscriptions.Add(new ObservableSubscription<System.Collections.Generic.IReadOnlyList<ISelectableItem>>(serviceLocator.GetReader().SelectedListStream(), OnSelectedObjectsChanged));
        // Any item change reported by the mapper ends drawing mode, whatever nodes it contains.
        subscriptions.Add(new ObservableSubscription<System.Collections.Generic.IEnumerable<ITreeNode>>(serviceLocator.GetMapper().GetItemChanges(), OnTreeClearanceRequested));

        _surface = surface;
    }

    // ==========================================================================================================================================
    // PROPERTIES
    // ==========================================================================================================================================

    private static readonly DorveTo.Core.Common.Toolkit.Color.Color DefaultEdgeColor = DorveTo.Core.Common.Toolkit.Color.Colors.Green;
    /// <summary>
    /// Edges are drawn in green and the selected edge in red; OnSelectedObjectsChanged switches
    /// between the two colors.
    /// </summary>
    private static readonly DorveTo.Core.Common.Toolkit.Color.Color SelectedEdgeColor = DorveTo.Core.Common.Toolkit.Color.Colors.Red;

    // ==========================================================================================================================================
    // METHODS
    // ==========================================================================================================================================

    /// <inheritdoc/>
    protected override bool IsGroupingEnabled()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool ShouldClearSelection()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool CanPublishSelection()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool GetInitialSelection()
    {
        // Initial selection is enabled only in RemoveEdge mode; FlipEdge mode returns false.
        return _modeService.GetEditMode() == EditTinMode.RemoveEdge;
    }

    /// <inheritdoc/>
    protected override bool CanUpdateSelectionGroup()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool IsSnappingEnabled()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool GetDefaultInputState()
    {
        return true;
    }

    /// <inheritdoc/>
    protected override bool GetCurrentInputState()
    {
        return false;
    }

    /// <inheritdoc/>
    protected override bool CanCopyLabels()
    {
        return true;
    }

    /// <inheritdoc/>
    protected override void OnListeningStarted()
    {
        // The mesh and line objects are built only once listening begins, not in the constructor.
        LoadSurface();
    }

    /// <inheritdoc/>
    protected override void ResetDrawingState()
    {
        // Undoes LoadSurface: every edge line is passed to the graphics layer, and the surface is
        // shown again if its own IsVisible flag is set.
        foreach (var model in _edgesByObject.Keys)
        {
            _graphicsLayer.Visit(model);
        }

        if (_surface.IsVisible)
        {
            _itemVisibility.ApplyVisibility(_surface, true);
        }
    }

    /// <inheritdoc/>
    protected override ToolKind GetPageKey()
    {
        // Only the FlipEdge and RemoveEdge modes have a page; any other mode throws.
        switch (_modeService.GetEditMode())
        {
            case EditTinMode.FlipEdge:
                return ToolKind.FlipEdge;

            case EditTinMode.RemoveEdge:
                return ToolKind.RemoveEdge;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <inheritdoc/>
    protected override void OnExitDrawingMode()
    {
    }

    /// <inheritdoc/>
    protected override InputMode ReadInputMode()
    {
        return InputMode.TinEditing;
    }

    /// <inheritdoc/>
    protected override ProjectItemType? ReadProjectItemType()
    {
        return null;
    }

    /// <inheritdoc/>
    protected override Task ValidateCoreAsync()
    {
        // Validation switches the mode to FlipEdge before the base step runs.
        _modeService.SetEditMode(EditTinMode.FlipEdge);

        return base.ValidateCoreAsync();
    }

    /// <inheritdoc/>
    protected override Task PauseCoreAsync()
    {
        // Pausing switches the mode to RemoveEdge before the base step runs.
        _modeService.SetEditMode(EditTinMode.RemoveEdge);

        return base.PauseCoreAsync();
    }

    /// <inheritdoc/>
    protected override Task InitializeCoreAsync()
    {
        return Task.CompletedTask;
    }

    /// <inheritdoc/>
    protected override void ApplySelectionGroups(ISet<IFlagProvider2> groups)
    {
        // Keeps only items that are line objects of this controller; other selected items in the
        // groups are ignored.
        IActiveSelectionView? current = null;

        var edgeObjects = new System.Collections.Generic.List<IActiveSelectionView>();

        foreach (var item in groups)
        {
            var view = item as IActiveSelectionView;

            current = view;

            if (current != null)
            {
                if (_edgesByObject.ContainsKey(current))
                {
                    edgeObjects.Add(current);
                }
            }
        }

        // Group edits go through the list overload, which supports only RemoveEdge mode and throws
        // in any other mode.
        ApplyEdit(edgeObjects);
    }

    /// <inheritdoc/>
    protected override void PublishCurrentSelection()
    {
        // Nothing happens when no edge is stored, for example after an edit cleared the selection.
        if (_selectedEdgeObject != null)
        {
            ApplyEdit(_selectedEdgeObject);
        }
    }

    // ==========================================================================================================================================
    // PRIVATE METHODS - HANDLING GUI CHANGED EVENT OVERRIDE
    // ==========================================================================================================================================

    private void RefreshSurface()
    {
        // If the surface was hidden elsewhere, editing stops instead of reloading.
        if (!_surface.IsVisible)
        {
            ExitDrawing();
            return;
        }

        // A closed flag means this controller is itself writing the surface, so its mesh and line
        // objects are already current.
        if (!_criticalSection.IsOpen())
        {
            return;
        }

        LoadSurface();
    }

    private void RemoveEdges(System.Collections.Generic.IReadOnlyList<IActiveSelectionView> edgeObjects)
    {
        // An empty list leaves the mesh and line objects untouched.
        if (!edgeObjects.Any())
        {
            return;
        }

        // Each view must be a key of _edgesByObject, which both callers ensure.
        var edges = edgeObjects.Select(view => _edgesByObject[view]).ToList();
        // Removing the edges can split the mesh into several pieces; an empty result means nothing
        // is changed.
        var meshes = TopologyOptimizer.ExtractPolygons(_meshModel!, edges);

        if (meshes.Count == 0)
        {
            return;
        }

        // The first piece stays with the existing surface. For example, three pieces give one
        // updated surface plus two new items.
        _meshModel = meshes[0];

        // The flag is closed so the resulting notifications skip RefreshSurface, and style changes
        // are deferred until both scopes end.
        using (_criticalSection.CloseScope())
        using (_styleUpdateLockService.DeferChanges())
        {
            // Writes the first piece back as the surface's geometry.
            _styleWriter.SetArrowGeometry(_surface, _meshModel);

            // Each further piece becomes a new item that copies the surface's name, order, size,
            // visibility, line, contour, active and annotation settings.
            foreach (var mesh in meshes.Skip(1))
            {
                _itemFactory.CreateTextStyle(_surface.GetName(), _surface.GetOrder(), _surface.GetWidth(), _surface.GetHeight(), _surface.IsVisible, mesh, _surface.TinLineColor, _surface.TinLineThickness, _surface.ShowSurfaceTin, _surface.ShowSurfaceContours, _surface.ContourLineColor, _surface.ContourInterval, _surface.IsActive(), _surface.GetFontColor(), _surface.GetAnnotationSize());
            }
        }

        // Syncing against the new mesh drops the line objects of the removed edges and draws any
        // new edges.
        SyncEdgeObjects();

        // The stored selection is cleared if it was among the removed edges, because its line
        // object no longer exists.
        if (edgeObjects.Contains(_selectedEdgeObject))
        {
            _selectedEdgeObject = null;
        }
    }

    private void FlipEdge(IActiveSelectionView edgeObject)
    {
        // The view must be a current line object; the normalized segment is what the optimizer
        // receives.
        var edge = _edgesByObject[edgeObject];

        // On failure the mesh is left unchanged; only on success is flippedMesh used.
        if (!TopologyOptimizer.TryFlipEdge(_meshModel!, edge, out var flippedMesh, out var status))
        {
            // Each known failure status shows its own failure toast; any other status returns
            // silently.
            switch (status)
            {
                case TopologyOptimizer.FlipStatus.NotOnBoundary:
                {
                    var message = $"{MessageResources.CannotFlipEdge}{Environment.NewLine}{MessageResources.SurfaceOverlapTriangles}";
                    _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, message);
                    break;
                }

                case TopologyOptimizer.FlipStatus.TriangleNotFound:
                {
                    _toastPresenter.ShowToastAsync(ToastNotificationType.Failure, MessageResources.CannotFlipOuterEdge_FailToast);
                    break;
                }
            }

            return;
        }

        // The flipped mesh replaces the working mesh, but no pieces are split off as happens in
        // RemoveEdges.
        _meshModel = flippedMesh;

        // The same guard as in RemoveEdges keeps RefreshSurface from reloading during this
        // controller's own write.
        using (_criticalSection.CloseScope())
        using (_styleUpdateLockService.DeferChanges())
        {
            _styleWriter.SetArrowGeometry(_surface, _meshModel);
        }

        // A flip replaces one diagonal with another, so syncing removes the old line object and
        // adds one for the new edge.
        SyncEdgeObjects();

        // The flipped edge's line object was removed by the sync, so the stored selection is
        // cleared.
        if (edgeObject == _selectedEdgeObject)
        {
            _selectedEdgeObject = null;
        }
    }

    private void SyncEdgeObjects()
    {
        // Rebuilds the target edge set from the working mesh after each edit.
        var meshEdges = MeshExtensions.GetEdges(_meshModel!);
        // Normalized the same way as the keys that AddEdgeObject stores, so unchanged edges
        // compare equal and keep their line objects.
        var desiredEdges = meshEdges.Select(segment => GeometryExtensions3.NormalizeSegment3D(segment)).ToHashSet();

        // The key list is copied first because the loop removes entries from _edgeObjects while
        // iterating.
        foreach (var edge in _edgeObjects.Keys.ToList().Where(existing => !desiredEdges.Contains(existing)))
        {
            var edgeObject = _edgeObjects[edge];
            _edgesByObject.Remove(edgeObject);
            _edgeObjects.Remove(edge);
            _graphicsLayer.Visit(edgeObject);
        }

        // Only edges without a line object are added, so each existing line object is kept.
        foreach (var edge in desiredEdges.Where(desired => !_edgeObjects.ContainsKey(desired)))
        {
            AddEdgeObject(edge);
        }
    }

    private void ApplyEdit(System.Collections.Generic.IReadOnlyList<IActiveSelectionView> edgeObjects)
    {
        // Only removal works on a list; FlipEdge or any other mode throws
        // InvalidOperationException here.
        var mode = _modeService.GetEditMode();
        switch (mode)
        {
            case EditTinMode.RemoveEdge:
            {
                RemoveEdges(edgeObjects);
                break;
            }
            default:
            {
                throw new InvalidOperationException();
            }
        }
    }

    private void ApplyEdit(IActiveSelectionView edgeObject)
    {
        // A single edge can be flipped or removed; removal wraps it in a one-element list so both
        // paths share RemoveEdges.
        var mode = _modeService.GetEditMode();
        switch (mode)
        {
            case EditTinMode.FlipEdge:
            {
                FlipEdge(edgeObject);
                break;
            }
            case EditTinMode.RemoveEdge:
            {
                RemoveEdges(new System.Collections.Generic.List<IActiveSelectionView> { edgeObject });
                break;
            }
            default:
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    private void LoadSurface()
    {
        // The surface itself is hidden while its edges are drawn as separate lines;
        // ResetDrawingState shows it again.
        _itemVisibility.ApplyVisibility(_surface, false);

        // The mesh is read fresh from the surface, dropping any earlier working mesh.
        _meshModel = _surface.Tin;

        // Line objects from an earlier load are passed to the graphics layer before the maps are
        // emptied.
        if (_edgesByObject.Any())
        {
            foreach (var model in _edgesByObject.Keys)
            {
                _graphicsLayer.Visit(model);
            }
        }

        // Both maps and the selection are reset together, so no stale view survives a reload.
        _edgeObjects.Clear();
        _edgesByObject.Clear();
        _selectedEdgeObject = null;

        // The edges come straight from the mesh; AddEdgeObject normalizes each one before storing
        // it.
        foreach (var edge in MeshExtensions.GetEdges(_meshModel))
        {
            AddEdgeObject(edge);
        }
    }

    private void AddEdgeObject(LineSegment edge)
    {
        // The normalized segment is both drawn and used as the key, so later lookups with
        // normalized edges find it.
        var normalized = GeometryExtensions3.NormalizeSegment3D(edge);
        var polyline = GeometryExtensions3.ToPolyline3D(normalized);
        // Each edge is drawn as a fine line in the default green, ready for selection.
        var edgeObject = _drawingFactory.CreateLine(polyline, true, DefaultEdgeColor, DorveTo.Core.Common.Domain.Drawing.LineThickness.Fine, true);
        _drawingLayer.SetVisible(edgeObject, true);
        // Dictionary.Add throws if the normalized key is already present, so each normalized edge
        // may be added only once per load.
        _edgeObjects.Add(normalized, edgeObject);
        _edgesByObject.Add(edgeObject, normalized);
    }

    private void OnSelectedObjectsChanged(System.Collections.Generic.IReadOnlyList<ISelectableItem> items)
    {
        // Stays null when none of the selected items is one of this controller's edge lines.
        IActiveSelectionView? selected = null;

        // The first matching edge wins; further selected edges are ignored.
        foreach (var item in items)
        {
            if (item.GetStore() is IActiveSelectionView view && _edgesByObject.ContainsKey(view))
            {
                selected = view;
                break;
            }
        }

        // The previous edge is always returned to unselected and green first; while Shift is held,
        // the stored reference stays but is no longer highlighted.
        if (_selectedEdgeObject != null)
        {
            _drawingLayer.SetSelected(_selectedEdgeObject, false);
            _edgeColorizer.SetBoundaryColor(_selectedEdgeObject, DefaultEdgeColor);
        }

        // A new selection is only taken and highlighted while Shift is not held; otherwise
        // the selection simply ends up cleared.
        if (!GetIsShiftHeld())
        {
            // Stores the new edge, or null when no selected item is an edge, for the next
            // PublishCurrentSelection.
            _selectedEdgeObject = selected;

            if (_selectedEdgeObject != null)
            {
                _drawingLayer.SetSelected(_selectedEdgeObject, true);
                _edgeColorizer.SetBoundaryColor(_selectedEdgeObject, SelectedEdgeColor);
            }
        }
    }

    private bool ContainsSurface(System.Collections.Generic.IReadOnlyList<IProjectItemOperation> items)
    {
        // Compares each operation's item context with the edited surface using ==.
        return items.Any(operation => operation.GetItemContext() == _surface);
    }

    /// <summary>
    /// The boolean value is ignored; it only signals that the surface was touched.
    /// </summary>
    private void OnSurfaceItemsChanged(ObservableBoolean value)
    {
        RefreshSurface();
    }

    private void OnTreeClearanceRequested(System.Collections.Generic.IEnumerable<ITreeNode> nodes)
    {
        // Any reported tree item change ends drawing mode, whatever the nodes are.
        ExitDrawing();
    }
}
