/*
 * Applies text visibility, fill state and default text size and color to drawing items taken from
 * an item collection. Every change goes through a style writer, and the observable list defers
 * change notifications while the writes run. Each styling pass reads the current text size and
 * color from the shared DrawingStyle once. It then sets a flag on each item and uses two private
 * helpers to either fill in missing overrides or clear existing ones. The color and size setters
 * store the new value on DrawingStyle before pushing it to bold selected items, so later passes
 * pick it up.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Engine.Feature.Contract.Feature.Annotation;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;


/// <summary>
/// Every interface member is implemented explicitly, so callers reach these methods only through an
/// IAnnotationStyler reference.
/// </summary>
internal sealed class AnnotationStyler : IAnnotationStyler
{
    /// <summary>
    /// Used only by ScaleAnnotationSizesAsync to convert the incoming length before it is written
    /// as spacing.
    /// </summary>
    private readonly IUnitSettings2 m_unitSettings;
    /// <summary>
    /// Holds the shared default text size and color, which every pass reads and ApplyTextColorAsync
    /// and ApplyTextSizeAsync change.
    /// </summary>
    private readonly DrawingStyle m_drawingStyle;
    private readonly IProgressDialogService m_progressDialogService;
    private readonly IStyleWriter m_styleWriter;
    /// <summary>
    /// Provides two views: GetItems yields nodes exposing SelectedItem, while GetBaseItems yields
    /// the underlying elements.
    /// </summary>
    private readonly IItemCollection3 m_items;
    /// <summary>
    /// Used only to open DeferChanges scopes around batches of style writes.
    /// </summary>
    private readonly IObservableList m_observableList;

    public AnnotationStyler(IUnitSettings2 unitSettings, DrawingStyle drawingStyle, IProgressDialogService progressDialogService, IStyleWriter styleWriter, IItemCollection3 items, IObservableList observableList)
    {
        m_unitSettings = unitSettings;
        m_drawingStyle = drawingStyle;
        m_progressDialogService = progressDialogService;
        m_styleWriter = styleWriter;
        m_items = items;
        m_observableList = observableList;
    }

    #region [1]
    /// <summary>
    /// Takes the selected item of every node and keeps only those implementing IStyleOverride;
    /// OfType also drops nodes whose selected item is null.
    /// </summary>
    async Task IAnnotationStyler.ApplySelectedItemStylesAsync(Boolean visible)
    {
        var items = m_items.GetItems()
            .Select(node => node.SelectedItem)
            .OfType<IStyleOverride>()
            .ToList();

        // Read once before the loop, so every item in this pass gets the same defaults.
        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        // The using block disposes the deferral scope even if a style write throws part way
        // through.
        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                m_styleWriter.SetTextVisible(item, visible);
                // Bold items receive defaults only where they lack their own value, and non-bold
                // items lose their overrides. For example, a bold item with a size override but no
                // color keeps its size and gains the style's color.
                if (item.IsBold())
                {
                    ApplyDefaultTextStyle(item, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(item);
                }
            }
        }
    }

    /// <summary>
    /// Gathers two sources: base items that are PointElement, and nodes whose selected item is an
    /// IPointSymbol. The node list is kept, and the symbol is cast back from it inside the loop.
    /// </summary>
    async Task IAnnotationStyler.ApplyAllStylesAsync(Boolean visible)
    {
        var points = m_items.GetBaseItems()
            .OfType<PointElement>()
            .ToList();

        var polylines = m_items.GetItems()
            .Where(node => node.SelectedItem is IPointSymbol)
            .ToList();

        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        using (m_observableList.DeferChanges())
        {
            foreach (var point in points)
            {
                m_styleWriter.SetPointVisible(point, visible);
                if (point.IsBold())
                {
                    ApplyDefaultTextStyle(point, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(point);
                }
            }

            foreach (var node in polylines)
            {
                // The filter above admitted only nodes whose SelectedItem was an IPointSymbol, so
                // this cast mirrors that check.
                var polyline = (IPointSymbol)node.SelectedItem;
                m_styleWriter.SetPolylineVisible(polyline, visible);
                if (polyline.IsBold())
                {
                    ApplyDefaultTextStyle(polyline, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(polyline);
                }
            }
        }
    }

    /// <summary>
    /// Follows the same steps as ApplyAllStylesAsync, except that points get their label visibility
    /// set through SetPointLabelVisible.
    /// </summary>
    async Task IAnnotationStyler.ApplyPendingStylesAsync(Boolean visible)
    {
        var points = m_items.GetBaseItems()
            .OfType<PointElement>()
            .ToList();

        var polylines = m_items.GetItems()
            .Where(node => node.SelectedItem is IPointSymbol)
            .ToList();

        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        using (m_observableList.DeferChanges())
        {
            foreach (var point in points)
            {
                m_styleWriter.SetPointLabelVisible(point, visible);
                if (point.IsBold())
                {
                    ApplyDefaultTextStyle(point, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(point);
                }
            }

            foreach (var node in polylines)
            {
                var polyline = (IPointSymbol)node.SelectedItem;
                m_styleWriter.SetPolylineVisible(polyline, visible);
                if (polyline.IsBold())
                {
                    ApplyDefaultTextStyle(polyline, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(polyline);
                }
            }
        }
    }

    /// <summary>
    /// Only HighlightFeature base items with at least one record are processed. Each is tried as
    /// ICompositeItem first, then as IScopedItem, and a feature matching neither is skipped.
    /// </summary>
    async Task IAnnotationStyler.ApplyNestedStylesAsync(Boolean visible)
    {
        var features = m_items.GetBaseItems()
            .OfType<HighlightFeature>()
            .Where(feature => feature.GetRecords().Any())
            .ToList();

        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        using (m_observableList.DeferChanges())
        {
            foreach (var feature in features)
            {
                if (feature is ICompositeItem composite)
                {
                    m_styleWriter.SetCompositeVisible(composite, visible);
                    // Both operands are evaluated, and the test holds when the item is bold or
                    // visible is true. Showing therefore always fills defaults, while hiding
                    // clears overrides only on non-bold items; for example, visible=false on a
                    // non-bold composite clears its size and color.
                    if (composite.IsBold() | visible)
                    {
                        ApplyDefaultTextStyle(composite, textSize, textColor);
                    }
                    else
                    {
                        ClearTextStyle(composite);
                    }
                }
                else if (feature is IScopedItem scoped)
                {
                    m_styleWriter.SetScopedVisible(scoped, visible);
                    if (scoped.IsBold() | visible)
                    {
                        ApplyDefaultTextStyle(scoped, textSize, textColor);
                    }
                    else
                    {
                        ClearTextStyle(scoped);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs synchronously and returns Task.CompletedTask. It handles composite base items that have
    /// at least one record.
    /// </summary>
    Task IAnnotationStyler.ApplyAnnotationStylesAsync(Boolean visible)
    {
        var items = m_items.GetBaseItems()
            .OfType<ICompositeItem>()
            .Where(item => item.GetRecords().Any())
            .ToList();

        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                m_styleWriter.SetSpotHeightAnnotationsVisible(item, visible);
                if (item.IsBold() | visible)
                {
                    ApplyDefaultTextStyle(item, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(item);
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// The flag here is the fill state: filled=true fills missing defaults on every stroke-style
    /// provider, whether or not it is bold.
    /// </summary>
    async Task IAnnotationStyler.ApplyBatchStylesAsync(Boolean filled)
    {
        var items = m_items.GetBaseItems()
            .OfType<IStrokeStyleProvider>()
            .ToList();

        var textColor = m_drawingStyle.TextColor;
        var textSize = m_drawingStyle.TextSize;

        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                m_styleWriter.SetCircleFilled(item, filled);
                if (item.IsBold() | filled)
                {
                    ApplyDefaultTextStyle(item, textSize, textColor);
                }
                else
                {
                    ClearTextStyle(item);
                }
            }
        }
    }
    #endregion

    #region [2]
    /// <summary>
    /// LengthToCore converts the given size, and the converted value is written as spacing to each
    /// composite item that has records.
    /// </summary>
    Task IAnnotationStyler.ScaleAnnotationSizesAsync(Double size)
    {
        var meters = m_unitSettings.LengthToCore(size);

        var items = m_items.GetBaseItems()
            .OfType<ICompositeItem>()
            .Where(item => item.GetRecords().Any())
            .ToList();

        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                m_styleWriter.SetSpotHeightSpacing(item, meters);
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// A new settings object is built on each call from DrawingStyle as it stands, including values
    /// set by the color and size methods.
    /// </summary>
    Task<AnnotationStylingSettings> IAnnotationStyler.BuildStylingSettingsAsync()
    {
        var settings = new AnnotationStylingSettings();
        settings.TextSize = m_drawingStyle.TextSize;
        settings.TextColor = m_drawingStyle.TextColor;
        return Task.FromResult(settings);
    }

    /// <summary>
    /// The color is stored on DrawingStyle first so later styling passes use it. Only bold selected
    /// items are then written, and their existing color overrides are replaced. Non-bold items are
    /// left unchanged.
    /// </summary>
    Task IAnnotationStyler.ApplyTextColorAsync(Color color)
    {
        m_drawingStyle.SetTextColor(color);

        var items = m_items.GetItems()
            .Select(node => node.SelectedItem)
            .ToList()
            .OfType<IStyleOverride>()
            .ToList();

        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                if (item.IsBold())
                {
                    m_styleWriter.SetTextColor(item, color);
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Mirrors ApplyTextColorAsync for size: it stores the size on DrawingStyle, then overwrites
    /// the size on bold selected items only.
    /// </summary>
    Task IAnnotationStyler.ApplyTextSizeAsync(TextSize size)
    {
        m_drawingStyle.SetTextSize(size);

        var items = m_items.GetItems()
            .Select(node => node.SelectedItem)
            .ToList()
            .OfType<IStyleOverride>()
            .ToList();

        using (m_observableList.DeferChanges())
        {
            foreach (var item in items)
            {
                if (item.IsBold())
                {
                    m_styleWriter.SetTextSize(item, size);
                }
            }
        }

        return Task.CompletedTask;
    }
    #endregion

    #region [3]
    /// <summary>
    /// Fills only the gaps, writing size when GetAnnotationSize has no value and color when
    /// GetFontColor has none; existing overrides are kept.
    /// </summary>
    private void ApplyDefaultTextStyle(IStyleOverride item, TextSize size, Color color)
    {
        if (!item.GetAnnotationSize().HasValue)
        {
            m_styleWriter.SetTextSize(item, size);
        }

        if (!item.GetFontColor().HasValue)
        {
            m_styleWriter.SetTextColor(item, color);
        }
    }

    /// <summary>
    /// The inverse of ApplyDefaultTextStyle: it writes null only for an override that currently has
    /// a value, so an item with nothing set gets no writes.
    /// </summary>
    private void ClearTextStyle(IStyleOverride item)
    {
        if (item.GetAnnotationSize().HasValue)
        {
            m_styleWriter.SetTextSize(item, null);
        }

        if (item.GetFontColor().HasValue)
        {
            m_styleWriter.SetTextColor(item, null);
        }
    }
    #endregion
}
