using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Input;

/// <summary>
/// Moves the selected vertices of one survey item in X and Y only: the pick ray under the cursor
/// meets the horizontal plane at the dragged vertex's height, and every selected vertex moves by the
/// same offset, keeping its own height.
/// </summary>
internal sealed class XYEditingMode : SurveyPointEditor
{
    public XYEditingMode(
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
        IDirtyState snappingState,
        IToastPresenter toastPresenter,
        ITreeNode treeNode)
        : base(serviceLocator, timedEventSource, flightController, drawingFactory, edgeColorizer, graphicsLayer, drawingLayer, selectionState, selectionFilterSource, inputModeGuard, observableList, styleWriter, changeApplier, itemCollection, itemVisibility, snappingState, treeNode, toastPresenter)
    {
    }

    protected override ToolKind GetPageKey()
    {
        // The vertex editing page, shared with editing on the terrain.
        return ToolKind.TerrainSnap;
    }

    protected override InputMode ReadInputMode()
    {
        return InputMode.XYEditing;
    }

    protected override void OnDragStarted(Vector32 original)
    {
    }

    protected override void ApplyEdit()
    {
    }

    /// <summary>An inserted vertex keeps the height it was given.</summary>
    protected override Vector32 CreateVertex(Vector32 location)
    {
        return location;
    }

    /// <summary>No ray, or a ray parallel to the plane, gives no updates (null).</summary>
    protected override IDictionary<int, Vector32> ComputeVertexUpdates(Measurement2? measurement, IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected, int dragIndex)
    {
        if (!measurement.HasValue)
        {
            return null;
        }

        var anchor = vertices[dragIndex];
        var ray = measurement.Value;
        if (Math.Abs(ray.Bounds.Z) < 1e-12)
        {
            return null;
        }

        var t = (anchor.Z - ray.Origin.Z) / ray.Bounds.Z;
        var dx = ray.Origin.X + t * ray.Bounds.X - anchor.X;
        var dy = ray.Origin.Y + t * ray.Bounds.Y - anchor.Y;
        return selected.ToDictionary(index => index, index => new Vector32(vertices[index].X + dx, vertices[index].Y + dy, vertices[index].Z));
    }

    /// <summary>The one selected vertex; none when zero or several are selected.</summary>
    protected override Vector32? GetSelectionAnchor(IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected)
    {
        return selected.Count == 1 ? vertices[selected[0]] : (Vector32?)null;
    }
}
