using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Input;

/// <summary>
/// Moves the selected vertices of one survey item up and down only: the height is taken where the
/// pick ray under the cursor passes closest to the vertical line through the dragged vertex, and
/// every selected vertex rises or sinks by the same amount, keeping its X and Y.
/// </summary>
internal sealed class ZEditingMode : SurveyPointEditor
{
    public ZEditingMode(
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
        return InputMode.ZEditing;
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

    /// <summary>No ray, or a vertical ray (which meets the line nowhere or everywhere), gives no updates (null).</summary>
    protected override IDictionary<int, Vector32> ComputeVertexUpdates(Measurement2? measurement, IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected, int dragIndex)
    {
        if (!measurement.HasValue)
        {
            return null;
        }

        var anchor = vertices[dragIndex];
        var ray = measurement.Value;
        // The line is (anchor.X, anchor.Y, z); the ray is origin + t * direction. The closest
        // approach is found in the plane: t places the ray's foot nearest to the line's X and Y.
        var horizontalLengthSquared = ray.Bounds.X * ray.Bounds.X + ray.Bounds.Y * ray.Bounds.Y;
        if (horizontalLengthSquared < 1e-12)
        {
            return null;
        }

        var t = ((anchor.X - ray.Origin.X) * ray.Bounds.X + (anchor.Y - ray.Origin.Y) * ray.Bounds.Y) / horizontalLengthSquared;
        var dz = ray.Origin.Z + t * ray.Bounds.Z - anchor.Z;
        return selected.ToDictionary(index => index, index => new Vector32(vertices[index].X, vertices[index].Y, vertices[index].Z + dz));
    }

    /// <summary>The one selected vertex; none when zero or several are selected.</summary>
    protected override Vector32? GetSelectionAnchor(IReadOnlyList<Vector32> vertices, IReadOnlyList<int> selected)
    {
        return selected.Count == 1 ? vertices[selected[0]] : (Vector32?)null;
    }
}
