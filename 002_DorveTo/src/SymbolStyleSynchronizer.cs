using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Engine.Feature.Contract.Feature.Drawing;

/// <summary>
///     Applies draw styling settings to the stored defaults and to the currently
///     selected items.
/// </summary>
internal sealed class SymbolStyleSynchronizer : IDrawingStyleEditor
{
    #region Constants

    private const double DefaultContourInterval = 1;

    #endregion

    #region Fields

    private readonly IUnitSettings2 unitSettings;
    private readonly DrawingStyle settings;
    private readonly IObservableList observableList;
    private readonly IStyleWriter styleWriter;
    private readonly IItemCollection3 items;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolStyleSynchronizer"/> class.
    /// </summary>
    /// <param name="unitSettings">An object that converts values entered in the current units.</param>
    /// <param name="settings">An object that is used to maintain drawing configuration.</param>
    /// <param name="observableList">The list whose change notifications are suspended while
    /// the selection is restyled.</param>
    /// <param name="styleWriter">An object that writes styles onto drawn items.</param>
    /// <param name="items">The collection that provides the selectable items.</param>
    public SymbolStyleSynchronizer(IUnitSettings2 unitSettings, DrawingStyle settings, IObservableList observableList, IStyleWriter styleWriter, IItemCollection3 items)
    {
        this.unitSettings = unitSettings;
        this.settings = settings;
        this.observableList = observableList;
        this.styleWriter = styleWriter;
        this.items = items;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the feature styling settings.
    /// </summary>
    Task<DrawStylingSettings> IDrawingStyleEditor.GetDrawingStyle()
    {
        var result = new DrawStylingSettings();
        result.PointSymbolColor = settings.PointSymbolColor;
        result.PointSymbolShape = settings.PointSymbolShape;
        result.PointSymbolSize = settings.PointSymbolSize;
        result.LineColor = settings.PolylineColor;
        result.LineThickness = settings.PolyLineThickness;
        result.TinLineColor = settings.TinLineColor;
        result.TinLineThickness = settings.TinLineThickness;
        result.ShowSurfaceTin = settings.ShowSurfaceTin;
        result.ShowSurfaceContours = settings.ShowSurfaceContours;
        result.ContourLineColor = settings.ContourLineColor;
        // The stored settings hold no contour interval, so every read reports
        // DefaultContourInterval (1) whatever SetOpacity last stored.
        result.ContourInterval = DefaultContourInterval;
        return Task.FromResult(result);
    }

    /// <summary>
    /// Sets the polyline color of the Draw Styling.
    /// </summary>
    /// <param name="color">The color to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetStrokeColor(Color color)
    {
        // The default is stored first so it holds even when nothing is selected; the selected
        // items are then restyled under one notification suspension.
        settings.SetPolylineColor(color);
        ForEachSelectedStyledItem(
            p => styleWriter.SetLineColor(p, color),
            l => styleWriter.SetCircleColor(l, color),
            a => styleWriter.SetAreaColor(a, color));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the point symbol size of the Draw Styling.
    /// </summary>
    /// <param name="size">The size to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetPointSize(PointSymbolSize size)
    {
        settings.SetPointSymbolSize(size);
        // PointElement is tested before IPointSymbol, so an item matching both gets only the point
        // setter.
        ForEachSelectedItem(item =>
        {
            if (item is PointElement point)
            {
                styleWriter.SetPointSize(point, size);
            }
            else if (item is IPointSymbol symbol)
            {
                styleWriter.SetPolylineMarkerSize(symbol, size);
            }
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the point symbol shape of the Draw Styling.
    /// </summary>
    /// <param name="shape">The shape to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetPointShape(PointSymbolShape shape)
    {
        settings.SetPointSymbolShape(shape);
        ForEachSelectedItem(item =>
        {
            if (item is PointElement point)
            {
                styleWriter.SetPointShape(point, shape);
            }
            else if (item is IPointSymbol symbol)
            {
                styleWriter.SetPolylineMarkerShape(symbol, shape);
            }
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the point symbol color of the Draw Styling.
    /// </summary>
    /// <param name="color">The color to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.UpdateBaseFillColorAsync(Color color)
    {
        settings.SetPointSymbolColor(color);
        ForEachSelectedItem(item =>
        {
            if (item is PointElement point)
            {
                styleWriter.SetPointColor(point, color);
            }
            else if (item is IPointSymbol symbol)
            {
                styleWriter.SetPolylineColor(symbol, color);
            }
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the polyline thickness of the Draw Styling.
    /// </summary>
    /// <param name="thickness">The thickness to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetLineThickness(LineThickness thickness)
    {
        settings.SetPolylineThickness(thickness);
        ForEachSelectedStyledItem(
            p => styleWriter.SetLineThickness(p, thickness),
            l => styleWriter.SetCircleThickness(l, thickness),
            null);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets the Contour line color of the Draw Styling.
    /// </summary>
    /// <param name="color">The color to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetHaloColor(Color color)
    {
        // The stored default changes unless both the current contour line colour and the new
        // colour have zero alpha; a transparent colour still reaches the selected markers.
        if (settings.ContourLineColor.Alpha != 0 || color.Alpha != 0)
        {
            settings.SetContourLineColor(color);
        }

        ForEachSelectedMarker(m => styleWriter.SetArrowHeadColor(m, color));
        return Task.CompletedTask;
    }


    /// <summary>
    /// Sets the Tin line thickness of the Draw Styling.
    /// </summary>
    /// <param name="thickness">The thickness to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetOutlineThickness(LineThickness thickness)
    {
        settings.SetTinLineThickness(thickness);
        ForEachSelectedMarker(m => styleWriter.SetArrowThickness(m, thickness));
        return Task.CompletedTask;
    }


    /// <summary>
    /// Sets the Tin line color of the Draw Styling.
    /// </summary>
    /// <param name="color">The color to be set.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetLabelColor(Color color)
    {
        // As with the contour colour, the default is written unless both the stored TIN colour and
        // the new colour are fully transparent; the selected markers receive the colour either
        // way.
        if (settings.TinLineColor.Alpha != 0 || color.Alpha != 0)
        {
        settings.SetTinLineColor(color);
        }
        ForEachSelectedMarker(m => styleWriter.SetArrowColor(m, color));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets whether the surface Tin is shown.
    /// </summary>
    /// <param name="show">Indicates whether or not to show the surface Tin.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetVisible(bool show)
    {
        settings.SetShowSurfaceTin(show);
        ForEachSelectedMarker(m => styleWriter.SetArrowVisible(m, show));
        return Task.CompletedTask;
    }


    /// <summary>
    /// Sets whether the surface contours are shown.
    /// </summary>
    /// <param name="show">Indicates whether or not to show the surface contours.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetLocked(bool show)
    {
        settings.SetShowSurfaceContours(show);
        ForEachSelectedMarker(m => styleWriter.SetArrowFilled(m, show));
        return Task.CompletedTask;
    }


    /// <summary>
    /// Sets the contour interval of the Draw Styling.
    /// </summary>
    /// <param name="interval">The interval to be set, in the current units.</param>
    /// <returns>A completed task.</returns>
    Task IDrawingStyleEditor.SetOpacity(double interval)
    {
        // The interval arrives in the current display units and is stored and applied in meters,
        // so both the selection and the default share one unit whatever the user's unit choice.
        var intervalInMeters = unitSettings.LengthToCore(interval);
        ForEachSelectedMarker(m => styleWriter.SetContourInterval(m, intervalInMeters));

        // The default is written after the selection is updated; if a marker update throws, the
        // stored default keeps its old value.
        settings.SetContourInterval(intervalInMeters);
        return Task.CompletedTask;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Passes every selected item, of any type, to the action; callers filter by type themselves,
    /// and items matching none of their cases are left unchanged.
    /// </summary>
    private void ForEachSelectedItem(Action<IPropertyProvider> action)
    {
        IReadOnlyCollection<ITreeNode> nodes = items.GetItems();
        // Notifications stay held back until the using block ends, so a batch of changes raises no
        // per-item events, and the suspension ends even when an action throws.
        using (observableList.DeferChanges())
        {
            // A null action still takes and releases the suspension but visits no node.
            if (action != null)
            {
                foreach (ITreeNode node in nodes)
                {
                    action(node.SelectedItem);
                }
            }
        }
    }

    /// <summary>
    /// A null action skips its group, which lets SetLineThickness leave areas untouched. An item
    /// implementing more than one of the three interfaces is visited once per matching group.
    /// </summary>
    private void ForEachSelectedStyledItem(Action<IStyledItem> pointAction, Action<IStrokeStyleProvider> lineAction, Action<IStyledLayer> areaAction)
    {
        IReadOnlyCollection<ITreeNode> nodes = items.GetItems();
        using (observableList.DeferChanges())
        {
            if (pointAction != null)
            {
                // ToList takes a snapshot of the matching items before any action runs, so a
                // selection changed by the actions does not disturb this loop.
                foreach (IStyledItem item in nodes
                    .Where(x => x.SelectedItem is IStyledItem)
                    .Select(x => (IStyledItem)x.SelectedItem)
                    .ToList())
                {
                    pointAction(item);
                }
            }

            if (lineAction != null)
            {
                foreach (IStrokeStyleProvider item in nodes
                    .Where(x => x.SelectedItem is IStrokeStyleProvider)
                    .Select(x => (IStrokeStyleProvider)x.SelectedItem)
                    .ToList())
                {
                    lineAction(item);
                }
            }

            if (areaAction != null)
            {
                foreach (IStyledLayer item in nodes
                    .Where(x => x.SelectedItem is IStyledLayer)
                    .Select(x => (IStyledLayer)x.SelectedItem)
                    .ToList())
                {
                    areaAction(item);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other helpers, the action here is not checked for null, so callers must pass one.
    /// </summary>
    private void ForEachSelectedMarker(Action<IMarkerStyle> action)
    {
        IReadOnlyCollection<ITreeNode> nodes = items.GetItems();
        using (observableList.DeferChanges())
        {
            // Only selections implementing IMarkerStyle are visited; with an empty selection
            // nothing is called, but the caller's stored default still changes.
            foreach (IMarkerStyle marker in nodes
                .Where(x => x.SelectedItem is IMarkerStyle)
                .Select(x => (IMarkerStyle)x.SelectedItem)
                .ToList())
            {
                action(marker);
            }
        }
    }

    #endregion
}
