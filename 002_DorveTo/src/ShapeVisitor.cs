/*
 * Keeps one text label per measured item in step with that item's current reading. Each Visit
 * formats the reading through PositionHelper or FeatureLookup. When the text is empty, an existing
 * label is detached, handed to the visibility layer and its slot cleared. Otherwise a label is
 * created through the factory and attached, or its text, position, color and size are updated in
 * place. Labels live on the visited object itself, reached by casting it to a concrete type, so
 * repeated visits reuse the same label; visits for several item kinds do nothing.
 */
using System;
using DorveTo.Core.Common.Domain.MeasurementSystem;

/// <summary>
///     Creates, updates and removes the text labels that annotate measured items.
/// </summary>
internal sealed class ShapeVisitor : ItemVisitor2
{
    private readonly IDrawingFactory _textRectangleFactory;
    private readonly EdgeColorizer _textRectangleUpdater;
    private readonly FeatureLookup _featureLookup;
    /// <summary>
    /// Receives each label being discarded, right after it is detached.
    /// </summary>
    private readonly GraphicsLayer _textRectangleVisibilityModifier;
    /// <summary>
    /// Passed only to the two volume formatters.
    /// </summary>
    private readonly int _decimalPointDigitCount;
    /// <summary>
    /// Passed unchanged to the formatters, so a null reaches them as null; positions use
    /// _defaultMetricUnitSet instead.
    /// </summary>
    private readonly UnitSet? _metricUnitSet;
    /// <summary>
    /// Falls back to the default metric unit set when no metric set is given; its LengthUnit is the
    /// unit for each position computed here, and the slope labels receive it as their metric set.
    /// </summary>
    private readonly UnitSet _defaultMetricUnitSet;
    private readonly UnitSet? _imperialUnitSet;
    /// <summary>
    /// Called after a label is created, with the label and the item whose properties it shows;
    /// _detachAction is called before a label is dropped.
    /// </summary>
    private readonly Action<IFlagProvider2, IPropertyProvider> _attachAction;
    private readonly Action<IFlagProvider2> _detachAction;
    private readonly IMeasurementSource _measurementSource;

    public ShapeVisitor(
        IDrawingFactory textRectangleFactory, EdgeColorizer textRectangleUpdater, FeatureLookup featureLookup,
        GraphicsLayer textRectangleVisibilityModifier, int decimalPointDigitCount,
        UnitSet? metricUnitSet, UnitSet? imperialUnitSet, Action<IFlagProvider2, IPropertyProvider> attachAction, Action<IFlagProvider2> detachAction,
        IMeasurementSource measurementSource
    )
    {
        _textRectangleFactory = textRectangleFactory;
        _textRectangleUpdater = textRectangleUpdater;
        _featureLookup = featureLookup;
        _textRectangleVisibilityModifier = textRectangleVisibilityModifier;
        _decimalPointDigitCount = decimalPointDigitCount;
        _metricUnitSet = metricUnitSet;
        _defaultMetricUnitSet = metricUnitSet ?? MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);
        _imperialUnitSet = imperialUnitSet;
        _attachAction = attachAction;
        _detachAction = detachAction;
        _measurementSource = measurementSource;
    }

    public override void Visit(PointElement point)
    {
        // Computed before the text check, so it runs even when the label ends up removed.
        var position = PositionHelper.RaisePosition(point.GetLocation(), _defaultMetricUnitSet.LengthUnit);
        var text = PositionHelper.FormatReading(point, _metricUnitSet, _imperialUnitSet);
        // The label slot lives on the concrete PointSymbolItem; casting through object compiles
        // for any type and throws InvalidCastException at run time if point is not one.
        var symbol = (PointSymbolItem)(object)point;

        // An empty reading means no label: an existing one is detached, passed to the visibility
        // layer and its slot cleared; with no label there is nothing to do.
        if (text == string.Empty)
        {
            if (symbol.GetScope() != null)
            {
                _detachAction((IFlagProvider2)symbol.GetScope());
                _textRectangleVisibilityModifier.Visit(symbol.GetScope());

                symbol.SetScope(null);
            }
        }
        else
        {
            // A label needs both annotation size and font color; missing either throws, but only
            // when there is text to show, so an unstyled item can still lose its label.
            if (!point.GetAnnotationSize().HasValue || !point.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            if (symbol.GetScope() == null)
            {
                // New labels are centered horizontally, use ITextStyle.Bottom, start with the
                // item's visibility, and are stored on the item before being attached.
                symbol.SetScope(_textRectangleFactory.CreateText(
                    position,
                    text,
                    point.GetFontColor().Value,
                    point.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Bottom,
                    symbol.IsVisible
                ));

                _attachAction((IFlagProvider2)symbol.GetScope(), (IPropertyProvider)symbol);
            }
            else
            {
                // An existing label is updated field by field instead of being recreated, so it is
                // never detached here.
                _textRectangleUpdater.SetLabelText(symbol.GetScope(), text);
                _textRectangleUpdater.SetLabelPosition(symbol.GetScope(), position);
                _textRectangleUpdater.SetLabelColor(symbol.GetScope(), point.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(symbol.GetScope(), point.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(IStyledItem item)
    {
        // Same flow as the point label, with the route length from FormatRouteLength, which takes
        // no unit sets, and the position from GetElevatedPosition.
        var position = PositionHelper.GetElevatedPosition(item, _defaultMetricUnitSet.LengthUnit);
        var lengthString = PositionHelper.FormatRouteLength(item);
        var polyline = (PolylineProperties)(object)item;

        if (lengthString == string.Empty)
        {
            if (polyline.GetParent() != null)
            {
                // Removal runs only when a label exists, so visiting an item with empty text twice
                // does nothing the second time.
                _detachAction((IFlagProvider2)polyline.GetParent());
                _textRectangleVisibilityModifier.Visit(polyline.GetParent());

                polyline.SetParent(null);
            }
        }
        else
        {
            if (!item.GetAnnotationSize().HasValue || !item.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            if (polyline.GetParent() == null)
            {
                polyline.SetParent(_textRectangleFactory.CreateText(
                    position,
                    lengthString,
                    item.GetFontColor().Value,
                    item.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Bottom,
                    polyline.IsVisible
                ));

                _attachAction((IFlagProvider2)polyline.GetParent(), (IPropertyProvider)polyline);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(polyline.GetParent(), lengthString);
                _textRectangleUpdater.SetLabelPosition(polyline.GetParent(), position);
                _textRectangleUpdater.SetLabelColor(polyline.GetParent(), item.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(polyline.GetParent(), item.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(IStrokeStyleProvider provider)
    {
        // Area text is formatted with both unit sets and a true flag; the slot is on
        // StyledProjectItem.
        var areaString = PositionHelper.FormatArea(provider, _metricUnitSet, _imperialUnitSet, true);
        var styledItem = (StyledProjectItem)(object)provider;

        if (areaString == string.Empty)
        {
            if (styledItem.GetStyle() != null)
            {
                _detachAction((IFlagProvider2)styledItem.GetStyle());
                _textRectangleVisibilityModifier.Visit(styledItem.GetStyle());

                styledItem.SetStyle(null);
            }
        }
        else
        {
            if (!provider.GetAnnotationSize().HasValue || !provider.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            // Computed only once there is text, unlike the point and route cases, so an empty area
            // never builds the polygon.
            var position = PositionHelper.ComputeRouteLocation(
                GeometryExtensions5.ToPolygon(provider.GetStrokeStyle()), _measurementSource, _defaultMetricUnitSet.LengthUnit);

            if (styledItem.GetStyle() == null)
            {
                // Area labels use ITextStyle.Center rather than Bottom, as do the surface and
                // volume labels below.
                styledItem.SetStyle(_textRectangleFactory.CreateText(
                    position,
                    areaString,
                    provider.GetFontColor().Value,
                    provider.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Center,
                    styledItem.IsVisible
                ));

                _attachAction((IFlagProvider2)styledItem.GetStyle(), (IPropertyProvider)styledItem);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(styledItem.GetStyle(), areaString);
                _textRectangleUpdater.SetLabelPosition(styledItem.GetStyle(), position);
                _textRectangleUpdater.SetLabelColor(styledItem.GetStyle(), provider.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(styledItem.GetStyle(), provider.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(IMarkerStyle style)
    {
        // Shows the FormatHeading text, with the label slot on TinSurfaceStyle.
        var text = PositionHelper.FormatHeading(style);
        var surfaceStyle = (TinSurfaceStyle)(object)style;

        if (text == string.Empty)
        {
            if (surfaceStyle.GetTinSurface() != null)
            {
                _detachAction((IFlagProvider2)surfaceStyle.GetTinSurface());
                _textRectangleVisibilityModifier.Visit(surfaceStyle.GetTinSurface());

                surfaceStyle.SetTinSurface(null);
            }
        }
        else
        {
            if (!style.GetAnnotationSize().HasValue || !style.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            // The position comes from the TIN's traced outline: its leader is turned into a
            // polygon and located the same way as an area.
            var position = PositionHelper.ComputeRouteLocation(
                GeometryExtensions5.ToPolygon(MeshExtensions.TraceOutline(style.Tin).GetLeader()), _measurementSource, _defaultMetricUnitSet.LengthUnit);

            if (surfaceStyle.GetTinSurface() == null)
            {
                surfaceStyle.SetTinSurface(_textRectangleFactory.CreateText(
                    position,
                    text,
                    style.GetFontColor().Value,
                    style.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Center,
                    surfaceStyle.IsVisible
                ));

                _attachAction((IFlagProvider2)surfaceStyle.GetTinSurface(), (IPropertyProvider)surfaceStyle);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(surfaceStyle.GetTinSurface(), text);
                _textRectangleUpdater.SetLabelPosition(surfaceStyle.GetTinSurface(), position);
                _textRectangleUpdater.SetLabelColor(surfaceStyle.GetTinSurface(), style.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(surfaceStyle.GetTinSurface(), style.GetAnnotationSize().Value);
            }
        }
    }

    /// <summary>
    /// Produces no label; the same holds for the other empty visits below.
    /// </summary>
    public override void Visit(ITerrainSource terrain)
    {

    }

    public override void Visit(IDocumentModel2 document)
    {

    }

    public override void Visit(IScalableItem item)
    {

    }

    public override void Visit(IColorLayer layer)
    {

    }

    public override void Visit(AccountEvent accountEvent)
    {
        // Unlike the other visits, this one rebuilds all its labels on each visit instead of
        // updating them in place.
        var propertySet = (DrawingPropertySet)(object)accountEvent;

        // Every label returned by GetAllSegments is detached and discarded first.
        foreach (var label in propertySet.GetAllSegments())
        {
            _detachAction((IFlagProvider2)label);
            _textRectangleVisibilityModifier.Visit(label);
        }

        // Both lists are emptied before refilling; without this, old labels would remain next to
        // the new ones.
        propertySet.GetSegments().Clear();
        propertySet.GetExtras().Clear();

        // Slope length labels get the default metric set and the imperial set; slope percent
        // labels below get only the default metric set. Each new label is added to its list and
        // attached to the property set.
        foreach (var label in _featureLookup.CreateSlopeLengthLabels(accountEvent, _defaultMetricUnitSet, _imperialUnitSet))
        {
            propertySet.GetSegments().Add(label);
            _attachAction((IFlagProvider2)label, (IPropertyProvider)propertySet);
        }

        foreach (var label in _featureLookup.CreateSlopePercentLabels(accountEvent, _defaultMetricUnitSet))
        {
            propertySet.GetExtras().Add(label);
            _attachAction((IFlagProvider2)label, (IPropertyProvider)propertySet);
        }
    }

    public override void Visit(PositionItem item)
    {

    }

    public override void Visit(ICompositeItem item)
    {
        // Volume text uses both unit sets, a true flag and the configured digit count; the label
        // is positioned from the item's outline.
        var volumeString = PositionHelper.FormatVolume(item, _metricUnitSet, _imperialUnitSet, true, _decimalPointDigitCount);
        var fillElement = (FillElement)(object)item;

        if (volumeString == string.Empty)
        {
            if (fillElement.GetLabel() != null)
            {
                _detachAction((IFlagProvider2)fillElement.GetLabel());
                _textRectangleVisibilityModifier.Visit(fillElement.GetLabel());

                fillElement.SetLabel(null);
            }
        }
        else
        {
            if (!item.GetAnnotationSize().HasValue || !item.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            var position = PositionHelper.ComputeRouteLocation(item.GetOutline(), _measurementSource, _defaultMetricUnitSet.LengthUnit);

            if (fillElement.GetLabel() == null)
            {
                fillElement.SetLabel(_textRectangleFactory.CreateText(
                    position,
                    volumeString,
                    item.GetFontColor().Value,
                    item.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Center,
                    fillElement.IsVisible
                ));

                _attachAction((IFlagProvider2)fillElement.GetLabel(), (IPropertyProvider)fillElement);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(fillElement.GetLabel(), volumeString);
                _textRectangleUpdater.SetLabelPosition(fillElement.GetLabel(), position);
                _textRectangleUpdater.SetLabelColor(fillElement.GetLabel(), item.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(fillElement.GetLabel(), item.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(IScopedItem item)
    {
        // Same flow as the volume label above but for a volume snapshot, with the slot on
        // LayerNode.
        var volumeString = PositionHelper.FormatVolumeSnapshot(item, _metricUnitSet, _imperialUnitSet, true, _decimalPointDigitCount);
        var layerNode = (LayerNode)(object)item;

        if (volumeString == string.Empty)
        {
            if (layerNode.GetLabel() != null)
            {
                _detachAction((IFlagProvider2)layerNode.GetLabel());
                _textRectangleVisibilityModifier.Visit(layerNode.GetLabel());

                layerNode.SetLabel(null);
            }
        }
        else
        {
            if (!item.GetAnnotationSize().HasValue || !item.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            var position = PositionHelper.ComputeRouteLocation(item.GetOutline(), _measurementSource, _defaultMetricUnitSet.LengthUnit);

            if (layerNode.GetLabel() == null)
            {
                layerNode.SetLabel(_textRectangleFactory.CreateText(
                    position,
                    volumeString,
                    item.GetFontColor().Value,
                    item.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Center,
                    layerNode.IsVisible
                ));

                _attachAction((IFlagProvider2)layerNode.GetLabel(), (IPropertyProvider)layerNode);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(layerNode.GetLabel(), volumeString);
                _textRectangleUpdater.SetLabelPosition(layerNode.GetLabel(), position);
                _textRectangleUpdater.SetLabelColor(layerNode.GetLabel(), item.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(layerNode.GetLabel(), item.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(IPointSymbol symbol)
    {
        // Keeps one label per key of the border's multipoint dictionary, stored as that entry's
        // secondary value.
        var border = (BorderElement)(object)symbol;

        // An empty text only affects its own key and the loop moves on, but a missing font color
        // or size throws mid-loop, leaving earlier keys already updated.
        foreach (var key in border.GetMultipoints().Keys)
        {
            var position = PositionHelper.RaisePosition(key, _defaultMetricUnitSet.LengthUnit);
            // The text depends on the display name, the active, outlined and filled flags, the key
            // and both unit sets, so changing a flag changes the label of every key.
            var text = PositionHelper.FormatLocation(
                LabelHelper.GetDisplayName(symbol),
                border.IsActive(),
                border.IsOutlined(),
                border.IsFilled(),
                key,
                _metricUnitSet,
                _imperialUnitSet
            );
            var entry = border.GetMultipoints()[key];

            if (text == string.Empty)
            {
                if (entry.GetSecondaryValue() == null)
                    continue;

                _detachAction((IFlagProvider2)entry.GetSecondaryValue());
                _textRectangleVisibilityModifier.Visit(entry.GetSecondaryValue());

                entry.SetSecondaryValue(null);
                continue;
            }

            // Checks color before size and resolves a different message from the other visits.
            if (!symbol.GetFontColor().HasValue || !symbol.GetAnnotationSize().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092869));

            if (entry.GetSecondaryValue() == null)
            {
                var label = _textRectangleFactory.CreateText(
                    position,
                    text,
                    symbol.GetFontColor().Value,
                    symbol.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Bottom,
                    border.IsVisible
                );

                // Here the label is attached before it is stored in the entry, the reverse of the
                // other visits.
                _attachAction((IFlagProvider2)label, (IPropertyProvider)border);
                entry.SetSecondaryValue(label);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(entry.GetSecondaryValue(), text);
                _textRectangleUpdater.SetLabelPosition(entry.GetSecondaryValue(), position);
                _textRectangleUpdater.SetLabelColor(entry.GetSecondaryValue(), symbol.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(entry.GetSecondaryValue(), symbol.GetAnnotationSize().Value);
            }
        }
    }

    public override void Visit(AreaResult result)
    {

    }

    public override void Visit(IStyledLayer layer)
    {
        // Shows a FormatLength distance with the slot on Callout; the position is computed from
        // the layer kind before the text check.
        var position = PositionHelper.ComputeSegmentLocation(layer.GetLayerKind(), _measurementSource, _defaultMetricUnitSet.LengthUnit);
        var distanceString = PositionHelper.FormatLength(layer);
        var callout = (Callout)(object)layer;

        if (distanceString == string.Empty)
        {
            if (callout.GetStyleSet() != null)
            {
                _detachAction((IFlagProvider2)callout.GetStyleSet());
                _textRectangleVisibilityModifier.Visit(callout.GetStyleSet());

                callout.SetStyleSet(null);
            }
        }
        else
        {
            if (!layer.GetAnnotationSize().HasValue || !layer.GetFontColor().HasValue)
                throw new InvalidOperationException(StringResolver.ResolveString(-1973092926));

            if (callout.GetStyleSet() == null)
            {
                callout.SetStyleSet(_textRectangleFactory.CreateText(
                    position,
                    distanceString,
                    layer.GetFontColor().Value,
                    layer.GetAnnotationSize().Value,
                    FontStyle.Center,
                    ITextStyle.Bottom,
                    callout.IsVisible
                ));

                _attachAction((IFlagProvider2)callout.GetStyleSet(), (IPropertyProvider)callout);
            }
            else
            {
                _textRectangleUpdater.SetLabelText(callout.GetStyleSet(), distanceString);
                _textRectangleUpdater.SetLabelPosition(callout.GetStyleSet(), position);
                _textRectangleUpdater.SetLabelColor(callout.GetStyleSet(), layer.GetFontColor().Value);
                _textRectangleUpdater.SetLabelSize(callout.GetStyleSet(), layer.GetAnnotationSize().Value);
            }
        }
    }
}
