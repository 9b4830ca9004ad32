/*
 * Applies one requested text size to whichever drawing item it visits and pushes that size to the
 * item's attached label objects through the EdgeColorizer. Each Visit overload casts its interface
 * argument to a concrete type, records the item's previous size, resets the changed flag, and
 * writes the new size only when it differs. After a Visit, GetCurrentTextSize and IsChanged
 * describe only the last item, since every call overwrites both. A null size is written to the
 * item but never passed to the colorizer.
 */
using DorveTo.Core.Common.Domain.Drawing;

internal sealed class TextSizeVisitor : ItemVisitorBase2
{
    private readonly EdgeColorizer _colorizer;
    /// <summary>
    /// The target size; null is a valid value and is compared and stored like any other.
    /// </summary>
    private readonly TextSize? _textSize;
    /// <summary>
    /// The size the last visited item had before this visit; it is not updated to the new value.
    /// </summary>
    private TextSize? _currentTextSize;
    private bool _isChanged;

    public TextSizeVisitor(EdgeColorizer colorizer, TextSize? textSize)
    {
        _colorizer = colorizer;
        _textSize = textSize;
    }

    public TextSize? GetCurrentTextSize()
    {
        return _currentTextSize;
    }

    private void SetCurrentTextSize(TextSize? value)
    {
        _currentTextSize = value;
    }

    public bool IsChanged()
    {
        return _isChanged;
    }

    private void SetChanged(bool value)
    {
        _isChanged = value;
    }

    public override void Visit(PointElement element)
    {
        // The cast throws InvalidCastException if the element is not a PointSymbolItem; the other
        // overloads rely on the same kind of cast to their concrete types.
        var item = (PointSymbolItem)element;
        SetCurrentTextSize(item.GetAnnotationSize());
        // Reset before the comparison, so a visit that finds the size already equal reports false
        // even after an earlier change.
        SetChanged(false);

        // Lifted comparison: null equals null and differs from any value, so a change from or to
        // no size also counts.
        if (_textSize != GetCurrentTextSize())
        {
            item.SetAnnotationSize(_textSize);
            // Labels are resized only when there is a target and a size; clearing the size makes
            // no colorizer call.
            if (item.GetScope() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(item.GetScope(), _textSize.Value);

            SetChanged(true);
        }
    }

    public override void Visit(IPointSymbol symbol)
    {
        var border = (BorderElement)symbol;
        SetCurrentTextSize(border.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            border.SetAnnotationSize(_textSize);
            if (_textSize.HasValue)
            {
                // Each multipoint entry may carry a secondary value, and only the non-null ones
                // are resized.
                foreach (Vector32 key in border.GetMultipoints().Keys)
                {
                    ValuePair pair = border.GetMultipoints()[key];
                    if (pair.GetSecondaryValue() != null)
                        _colorizer.SetLabelSize(pair.GetSecondaryValue(), _textSize.Value);
                }
            }

            SetChanged(true);
        }
    }

    public override void Visit(IMarkerStyle markerStyle)
    {
        var style = (TinSurfaceStyle)markerStyle;
        SetCurrentTextSize(style.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            style.AnnotationSize = _textSize;
            if (style.GetTinSurface() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(style.GetTinSurface(), _textSize.Value);

            SetChanged(true);
        }
    }

    public override void Visit(IStyledItem styledItem)
    {
        var properties = (PolylineProperties)styledItem;
        SetCurrentTextSize(properties.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            properties.SetAnnotationSize(_textSize);
            if (properties.GetParent() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(properties.GetParent(), _textSize.Value);

            SetChanged(true);
        }
    }

    public override void Visit(IStrokeStyleProvider provider)
    {
        var item = (StyledProjectItem)provider;
        SetCurrentTextSize(item.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            item.SetAnnotationSize(_textSize);
            if (item.GetStyle() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(item.GetStyle(), _textSize.Value);

            SetChanged(true);
        }
    }

    public override void Visit(HighlightFeature feature)
    {
        var fill = (FillElement)feature;
        SetCurrentTextSize(fill.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            fill.SetAnnotationSize(_textSize);
            if (_textSize.HasValue)
            {
                // The single label and every non-null grid label are each resized.
                if (fill.GetLabel() != null)
                    _colorizer.SetLabelSize(fill.GetLabel(), _textSize.Value);

                if (fill.GetGridLabels() != null)
                {
                    foreach (ChildItem child in fill.GetGridLabels().Values)
                    {
                        if (child != null)
                            _colorizer.SetLabelSize(child, _textSize.Value);
                    }
                }
            }

            SetChanged(true);
        }
    }

    public override void Visit(IScopedItem scopedItem)
    {
        var node = (LayerNode)scopedItem;
        SetCurrentTextSize(node.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            node.SetAnnotationSize(_textSize);
            if (node.GetLabel() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(node.GetLabel(), _textSize.Value);

            SetChanged(true);
        }
    }

    public override void Visit(IStyledLayer layer)
    {
        var callout = (Callout)layer;
        SetCurrentTextSize(callout.GetAnnotationSize());
        SetChanged(false);

        if (_textSize != GetCurrentTextSize())
        {
            callout.SetAnnotationSize(_textSize);
            if (callout.GetStyleSet() != null && _textSize.HasValue)
                _colorizer.SetLabelSize(callout.GetStyleSet(), _textSize.Value);

            SetChanged(true);
        }
    }
}
