/*
 * Edits survey points so that their vertices take terrain values from a measurement source. New
 * vertices get their coordinate from that source at their X and Y. NormalizeVertex does the same
 * unless the previous location carries a pipeline, in which case it keeps the vertex unchanged.
 * ComputeVertexUpdates moves the anchor onto the previous location's first point. It shifts every
 * other selected vertex by the same 2D offset and resolves it through the selection state. A
 * selection anchor exists only when exactly one vertex is selected.
 */
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Input;

internal sealed class SnapTool : SurveyPointEditor
{
    private readonly ISelectionState _selectionState;
    private readonly IMeasurementSource _measurementSource;

    public SnapTool(
        IServiceLocator serviceLocator,
        ITimedEventSource timedEventSource,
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
        IPagedSource pagedSource,
        IDirtyState snappingState,
        IToastPresenter toastPresenter,
        ITreeNode treeNode)
        : base(serviceLocator, timedEventSource, flightController, drawingFactory, edgeColorizer, graphicsLayer, drawingLayer, selectionState, selectionFilterSource, inputModeGuard, observableList, styleWriter, changeApplier, itemCollection, itemVisibility, snappingState, treeNode, toastPresenter)
    {
        _selectionState = selectionState;
        // This one source, fetched once, serves both CreateVertex and NormalizeVertex.
        _measurementSource = pagedSource.GetItemAt(null, 100);
    }

    protected override ToolKind GetPageKey()
    {
        return ToolKind.TerrainSnap;
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.OnTerrainEditing;
    }

    protected override void OnDragStarted(Vector32 vertex)
    {
    }

    protected override void ApplyEdit()
    {
    }

    protected override Vector32 CreateVertex(Vector32 vertex)
    {
        return _measurementSource.GetCoordinateWithValue(vertex.X, vertex.Y);
    }

    protected override IDictionary<int, Vector32> ComputeVertexUpdates(Measurement2? measurement, IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selectedIndices, int anchorIndex)
    {
        Vector32 anchor = vertices[anchorIndex];
        // With no previous location or no first point, the method returns null instead of an empty
        // dictionary.
        Vector32? target = GetPreviousLocation()?.GetFirst();
        if (!target.HasValue)
        {
            return null;
        }
        Vector2D offset = VectorExtensions2.ToPoint2(GeometryHelper.VectorBetween(anchor, target.Value));
        Dictionary<int, Vector32> updates = new Dictionary<int, Vector32>();
        for (int i = 0; i < selectedIndices.Count; i++)
        {
            int index = selectedIndices[i];
            // The anchor takes the target exactly, Z included, while the other vertices take
            // whatever FindSelectedItem returns for their shifted 2D point. An anchorIndex missing
            // from selectedIndices gets no update.
            if (index == anchorIndex)
            {
                updates.Add(index, target.Value);
            }
            else
            {
                Point2D moved = GeometryHelper.ToPoint2D(vertices[index]) + offset;
                Vector32 snapped = _selectionState.FindSelectedItem(moved);
                // A repeated index in selectedIndices makes Dictionary.Add throw
                // ArgumentException.
                updates.Add(index, snapped);
            }
        }
        return updates;
    }

    protected override Vector32 NormalizeVertex(Vector32 vertex)
    {
        ExportPipeline pipeline = GetPreviousLocation()?.GetSecond();
        if (pipeline == null)
        {
            return _measurementSource.GetCoordinateWithValue(vertex.X, vertex.Y);
        }
        return vertex;
    }

    protected override Vector32? GetSelectionAnchor(IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selectedIndices)
    {
        // Zero or several selected vertices give no anchor.
        if (selectedIndices.Count != 1)
        {
            return null;
        }
        return vertices[selectedIndices.First()];
    }
}
