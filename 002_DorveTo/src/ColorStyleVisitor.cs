/*
 * Changes the annotation color of one visited item to a fixed target color and records whether
 * anything changed. Each Visit override casts the item to one concrete type, reads its font color
 * into `_currentColor`, clears `_isColorChanged`, and compares that color with `_color`. On a
 * difference it writes `_color` as the annotation color and, when `_color` is non-null, pushes it
 * through `EdgeColorizer.SetLabelColor` to the item's related label objects. Both state fields
 * hold only the outcome of the latest Visit, so a caller reads `GetCurrentColor` and
 * `IsColorChanged` right after each Visit.
 */
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class ColorStyleVisitor : ItemVisitorBase2
{
    private readonly EdgeColorizer _edgeColorizer;
    /// <summary>
    /// Target color applied to every visited item; null clears the annotation color and never
    /// triggers a label recolor.
    /// </summary>
    private readonly Color? _color;
    private Color? _currentColor;
    private bool _isColorChanged;

    public ColorStyleVisitor(EdgeColorizer edgeColorizer, Color? color)
    {
        _edgeColorizer = edgeColorizer;
        _color = color;
    }

    /// <summary>
    /// Returns the font color read from the last visited item before any change was written, or
    /// null before the first Visit.
    /// </summary>
    public Color? GetCurrentColor()
    {
        return _currentColor;
    }

    private void SetCurrentColor(Color? color)
    {
        _currentColor = color;
    }

    /// <summary>
    /// True only when the most recent Visit wrote a new annotation color; the next Visit resets it.
    /// </summary>
    public bool IsColorChanged()
    {
        return _isColorChanged;
    }

    private void SetColorChanged(bool isChanged)
    {
        _isColorChanged = isChanged;
    }

    public override void Visit(PointElement item)
    {
        // The cast throws `InvalidCastException` if the item is not a `PointSymbolItem`; the other
        // overrides behave the same for their own types.
        var symbol = (PointSymbolItem)item;
        SetCurrentColor(symbol.GetFontColor());
        SetColorChanged(false);
        // Lifted nullable comparison: both null counts as equal, so nothing changes. With a red
        // current color and a null `_color`, the annotation is set to null and the flag becomes
        // true, but `_edgeColorizer` is not called.
        if (_color != GetCurrentColor())
        {
            symbol.SetAnnotationColor(_color);
            // Label recoloring needs both a scope to recolor and a concrete color, because
            // `SetLabelColor` takes a non-nullable value.
            if (symbol.GetScope() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(symbol.GetScope(), _color.Value);
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(IPointSymbol item)
    {
        var border = (BorderElement)item;
        SetCurrentColor(border.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            border.SetAnnotationColor(_color);
            if (_color.HasValue)
            {
                // Every multipoint entry is visited by key, and entries whose secondary value is
                // null are skipped.
                foreach (var key in border.GetMultipoints().Keys)
                {
                    var segment = border.GetMultipoints()[key];
                    if (segment.GetSecondaryValue() != null)
                    {
                        _edgeColorizer.SetLabelColor(segment.GetSecondaryValue(), _color.Value);
                    }
                }
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(IMarkerStyle item)
    {
        var style = (TinSurfaceStyle)item;
        SetCurrentColor(style.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            style.AnnotationColor = _color;
            if (style.GetTinSurface() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(style.GetTinSurface(), _color.Value);
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(IStyledItem item)
    {
        var properties = (PolylineProperties)item;
        SetCurrentColor(properties.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            properties.SetAnnotationColor(_color);
            if (properties.GetParent() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(properties.GetParent(), _color.Value);
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(IStrokeStyleProvider item)
    {
        var projectItem = (StyledProjectItem)item;
        SetCurrentColor(projectItem.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            projectItem.SetAnnotationColor(_color);
            if (projectItem.GetStyle() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(projectItem.GetStyle(), _color.Value);
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(HighlightFeature item)
    {
        var fill = (FillElement)item;
        SetCurrentColor(fill.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            fill.SetAnnotationColor(_color);
            if (_color.HasValue)
            {
                // Fill elements recolor both their single label and each non-null entry of the
                // grid-label dictionary, independently of each other.
                if (fill.GetLabel() != null)
                {
                    _edgeColorizer.SetLabelColor(fill.GetLabel(), _color.Value);
                }
                if (fill.GetGridLabels() != null)
                {
                    foreach (ChildItem child in fill.GetGridLabels().Values)
                    {
                        if (child != null)
                        {
                            _edgeColorizer.SetLabelColor(child, _color.Value);
                        }
                    }
                }
            }
            SetColorChanged(true);
        }
    }

    public override void Visit(IScopedItem item)
    {
        var layer = (LayerNode)item;
        SetCurrentColor(layer.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            layer.SetAnnotationColor(_color);
            if (layer.GetLabel() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(layer.GetLabel(), _color.Value);
            }
            // The flag is set even when no label was recolored, because the annotation color
            // itself changed.
            SetColorChanged(true);
        }
    }

    public override void Visit(IStyledLayer item)
    {
        var callout = (Callout)item;
        SetCurrentColor(callout.GetFontColor());
        SetColorChanged(false);
        if (_color != GetCurrentColor())
        {
            callout.SetAnnotationColor(_color);
            if (callout.GetStyleSet() != null && _color.HasValue)
            {
                _edgeColorizer.SetLabelColor(callout.GetStyleSet(), _color.Value);
            }
            SetColorChanged(true);
        }
    }
}
