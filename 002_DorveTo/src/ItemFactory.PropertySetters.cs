/*
 * Edits one property of a drawing item, style or settings object and hands back a deferred
 * delegate for the caller. Each method first builds a small state object holding this factory, the
 * target and a value, in most cases the one read before the change. It then writes the new value
 * to the model and, where the property is drawn, pushes it to the display through drawingContext
 * or to map layers through mapLayerUpdater. Most methods then report the edit to undoManager with
 * the matching PropertyType, and every method calls flushable.Flush last. ApplyTextSize and
 * SetClipPolygon instead pass the value to a visitor and report the edit only when the visitor
 * says something changed. The returned Func<Func<object>> is a method of the state object, so
 * nothing it builds runs inside the setter.
 */
using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
    /// <summary>
    /// Applies a text size through a TextSizeVisitor that the item accepts, rather than writing it
    /// directly, so the item decides which of its parts take the size. A null textSize is passed to
    /// the visitor unchanged.
    /// </summary>
    private Func<Func<object>> ApplyTextSize(IStyleOverride item, TextSize? textSize)
    {
        var state = new TextSizeChangeState { Owner = this, Source = item };
        var visitor = new TextSizeVisitor(drawingContext, textSize);
        item.Accept(visitor);
        // The state takes the size the visitor reports after the visit, not a size read before it,
        // so the returned delegate carries the visitor's result.
        state.TextSize = visitor.GetCurrentTextSize();
        // The undo notification is raised only when the visitor reports a change, so a visit that
        // changes nothing records no AnnotationSize edit, but Flush still runs.
        if (visitor.IsChanged())
        {
            // The cast requires the IStyleOverride to also implement IPropertyProvider; otherwise
            // it throws InvalidCastException, and only on the changed path.
            undoManager.PropertyEdited((IPropertyProvider)item, PropertyType.AnnotationSize);
        }
        flushable.Flush();
        return state.BuildTextSizeDelegate;
    }

    private Func<Func<object>> ApplyLocation(PointSymbolItem item, Vector32 location)
    {
        // OldLocation must be read before SetLocation below; reading it afterwards would capture
        // the new position instead of the previous one.
        var state = new GroupItemCommand { Owner = this, Item = item, OldLocation = item.GetLocation() };
        item.SetLocation(location);
        // GetContext gives the drawn marker for this item, and moving it after the model update
        // keeps the on-screen marker at the stored location.
        drawingContext.SetMarkerPosition(item.GetContext(), location);
        undoManager.PropertyEdited(item, PropertyType.Location);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> ApplySymbolColor(PointSymbolItem item, Color color)
    {
        var state = new ForegroundColorClosure { Owner = this, Source = item, Color = item.GetSymbolColor() };
        item.SetSymbolColor(color);
        drawingContext.SetMarkerColor(item.GetContext(), color);
        undoManager.PropertyEdited(item, PropertyType.SymbolColor);
        flushable.Flush();
        return state.BuildForegroundColorDelegate;
    }

    private Func<Func<object>> ApplySymbolShape(PointSymbolItem item, PointSymbolShape shape)
    {
        var state = new PointShapeClosure { Owner = this, Symbol = item, Shape = item.GetSymbolShape() };
        item.SetSymbolShape(shape);
        // The drawing takes the shape as the ColorValue produced by
        // PointSymbolConverter.ConvertShape rather than as the enum, through SetMarkerColorValue.
        ColorValue shapeValue = PointSymbolConverter.ConvertShape(shape);
        drawingContext.SetMarkerColorValue(item.GetContext(), shapeValue);
        undoManager.PropertyEdited(item, PropertyType.SymbolShape);
        flushable.Flush();
        return state.BuildShapeDelegate;
    }

    private Func<Func<object>> ApplySymbolSize(PointSymbolItem item, PointSymbolSize size)
    {
        var state = new PointSizeClosure { Owner = this, Source = item, PointSize = item.GetSymbolSize() };
        item.SetSymbolSize(size);
        drawingContext.SetMarkerSize(item.GetContext(), size);
        undoManager.PropertyEdited(item, PropertyType.SymbolSize);
        flushable.Flush();
        return state.BuildPointSizeDelegate;
    }

    private Func<Func<object>> SetElevationAnnotationVisible(PointSymbolItem item, bool visible)
    {
        var state = new ElevationAnnotationChangeState { Owner = this, Group = item, Visible = visible };
        // Annotation flags only change the model; no drawingContext call is made, so the undo
        // notification and Flush are the only follow-up.
        item.SetShowElevationAnnotation(visible);
        undoManager.PropertyEdited(item, PropertyType.ShowElevationAnnotation);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetXyAnnotationVisible(PointSymbolItem item, bool visible)
    {
        var state = new GroupHiddenCommand { Owner = this, Group = item, Visible = visible };
        item.SetShowXyAnnotation(visible);
        undoManager.PropertyEdited(item, PropertyType.ShowXyAnnotation);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetMultipoints(BorderElement element, IEnumerable<Vector32> points)
    {
        var state = new LayerItemsCommand { Owner = this, Element = element, Points = points };
        // The points go straight to mapLayerUpdater.AddFeatures for the element; the element's own
        // multipoint map is not touched here.
        mapLayerUpdater.AddFeatures(element, points);
        undoManager.PropertyEdited(element, PropertyType.Multipoints);
        flushable.Flush();
        return state.CreateDelegate;
    }

    /// <summary>
    /// Reconciles two index-aligned point lists, where null means no point in that slot. Both loops
    /// run to oldPoints.Count and index newPoints with the same index, so newPoints must be at
    /// least as long as oldPoints. Any extra entries in newPoints are ignored.
    /// </summary>
    private Func<Func<object>> ReplaceMultipoints(BorderElement element, IReadOnlyList<Vector32?> oldPoints, IReadOnlyList<Vector32?> newPoints)
    {
        // The state stores newPoints as First and oldPoints as Second, the reverse of the
        // parameter order.
        var state = new MultipointsReplaceState { Owner = this, Source = element, First = newPoints, Second = oldPoints };

        // The first pass collects only slots whose point was cleared, meaning the old value is
        // present and the new one is null. For old [A, B, null] and new [null, C, D] it gives
        // removed = [A].
        var removed = new List<Vector32>();
        for (int index = 0; index < oldPoints.Count; index++)
        {
            Vector32? oldPoint = oldPoints[index];
            Vector32? newPoint = newPoints[index];
            if (!newPoint.HasValue && oldPoint.HasValue)
            {
                removed.Add(oldPoint.Value);
            }
        }
        // RemoveFeatures gets the whole batch in one call, before the second pass re-keys any
        // entry.
        mapLayerUpdater.RemoveFeatures(element, removed);

        // The second pass skips cleared slots, re-keys slots that had a point and still have one,
        // and collects slots that gain a point. In the example, slot 1 moves B's entry to C and
        // slot 2 adds D. A slot that is null in both lists is skipped by both passes.
        var added = new List<Vector32>();
        for (int index = 0; index < oldPoints.Count; index++)
        {
            Vector32? oldPoint = oldPoints[index];
            Vector32? newPoint = newPoints[index];
            if (!newPoint.HasValue)
            {
                continue;
            }

            if (oldPoint.HasValue)
            {
                // The old point must be a key in the element's multipoint map. The primary value
                // of the pair found there is the drawn marker, and it is moved to the new
                // position.
                ValuePair pair = element.GetMultipoints()[oldPoint.Value];
                drawingContext.SetMarkerPosition(pair.GetPrimaryValue(), newPoint.Value);
                // Remove comes before Add, so the same pair ends up keyed by the new point, and
                // its drawn marker is kept rather than recreated.
                element.GetMultipoints().Remove(oldPoint.Value);
                element.GetMultipoints().Add(newPoint.Value, pair);
            }
            else
            {
                added.Add(newPoint.Value);
            }
        }
        // Only slots that were null in oldPoints reach AddFeatures, because moved points were
        // already handled by re-keying and repositioning.
        mapLayerUpdater.AddFeatures(element, added);

        undoManager.PropertyEdited(element, PropertyType.Multipoints);
        flushable.Flush();
        return state.BuildPairListDelegate;
    }

    private Func<Func<object>> AddMultipoints(BorderElement element, IEnumerable<Vector32> points)
    {
        var state = new ItemsCommand { Owner = this, Element = element, Points = points };
        mapLayerUpdater.RemoveFeatures(element, points);
        undoManager.PropertyEdited(element, PropertyType.Multipoints);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetMultipointSymbolColor(BorderElement element, Color color)
    {
        var state = new ColorClosure { Owner = this, Source = element, Color = element.GetColor() };
        // The colour is stored once on the element, then every plotted feature it returns is
        // repainted. With no features, only the model and the undo record change.
        element.SetSymbolColor(color);
        foreach (IPlottedItem point in element.GetFeatures())
        {
            drawingContext.SetMarkerColor(point, color);
        }
        undoManager.PropertyEdited(element, PropertyType.SymbolColor);
        flushable.Flush();
        return state.BuildColorDelegate;
    }

    private Func<Func<object>> SetMultipointSymbolShape(BorderElement element, PointSymbolShape shape)
    {
        var state = new MultipointShapeState { Owner = this, Element = element, Shape = element.GetShape() };
        element.SetSymbolShape(shape);
        // As in ApplySymbolShape, the shape is converted once before the loop, and the same
        // ColorValue is applied to every feature.
        ColorValue shapeValue = PointSymbolConverter.ConvertShape(shape);
        foreach (IPlottedItem point in element.GetFeatures())
        {
            drawingContext.SetMarkerColorValue(point, shapeValue);
        }
        undoManager.PropertyEdited(element, PropertyType.SymbolShape);
        flushable.Flush();
        return state.BuildPointSymbolDelegate;
    }

    private Func<Func<object>> SetMultipointSymbolSize(BorderElement element, PointSymbolSize size)
    {
        var state = new MultipointSizeState { Owner = this, Element = element, Size = element.GetSize() };
        element.SetSymbolSize(size);
        // The size loop walks the same GetFeatures list as the colour and shape setters, so all
        // three keep every drawn point of the element in step.
        foreach (IPlottedItem point in element.GetFeatures())
        {
            drawingContext.SetMarkerSize(point, size);
        }
        undoManager.PropertyEdited(element, PropertyType.SymbolSize);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetMultipointElevationAnnotation(BorderElement element, bool visible)
    {
        var state = new FlagClosure { Owner = this, Source = element, Flag = visible };
        element.SetShowElevationAnnotation(visible);
        undoManager.PropertyEdited(element, PropertyType.ShowElevationAnnotation);
        flushable.Flush();
        return state.BuildFlagDelegate;
    }

    private Func<Func<object>> SetMultipointXyAnnotation(BorderElement element, bool visible)
    {
        var state = new MultipointXyState { Owner = this, Element = element, Visible = visible };
        element.SetShowXyAnnotation(visible);
        undoManager.PropertyEdited(element, PropertyType.ShowXyAnnotation);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetPolyline3D(PolylineProperties properties, ItemList polyline)
    {
        var state = new AnchorClosure { Owner = this, Source = properties, Items = properties.GetStyle() };
        properties.SetPolyline3D(polyline);
        // The polyline is drawn on the owner returned by GetOwner, which is also the owner the
        // line colour and thickness setters below repaint.
        drawingContext.SetBoundaryPoints(properties.GetOwner(), polyline);
        undoManager.PropertyEdited(properties, PropertyType.Polyline3D);
        ItemValidator.CanImportLayers(GeometryExtensions4.ToVertexList(polyline));
        flushable.Flush();
        return state.BuildAnchorDelegate;
    }

    private Func<Func<object>> SetLineColor(PolylineProperties properties, Color color)
    {
        var state = new FillColorClosure { Owner = this, Source = properties, Color = properties.GetColor() };
        properties.SetLineColor(color);
        drawingContext.SetBoundaryColor(properties.GetOwner(), color);
        undoManager.PropertyEdited(properties, PropertyType.LineColor);
        flushable.Flush();
        return state.BuildFillColorDelegate;
    }

    private Func<Func<object>> SetLineThickness(PolylineProperties properties, LineThickness thickness)
    {
        // Width is read into the state before it is overwritten, so the state keeps the previous
        // thickness.
        var state = new LineThicknessState { Owner = this, Properties = properties, Thickness = properties.Width };
        properties.Width = thickness;
        drawingContext.SetBoundaryThickness(properties.GetOwner(), thickness);
        undoManager.PropertyEdited(properties, PropertyType.LineThickness);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetProfileLine(Callout callout, ReadOnlyFrameList profileLine)
    {
        var state = new ProfileLineState { Owner = this, Source = callout, Frames = callout.GetLayerKind() };
        callout.SetProfileLine(profileLine);
        // The profile line is drawn through the callout's store rather than an owner, and
        // SetProfileLineColor repaints that same store.
        drawingContext.SetFrames(callout.GetStore(), profileLine);
        undoManager.PropertyEdited(callout, PropertyType.ProfileLine);
        ItemValidator.CanImportPoints(profileLine);
        flushable.Flush();
        return state.BuildSelectorDelegate;
    }

    private Func<Func<object>> SetProfileLineColor(Callout callout, Color color)
    {
        var state = new FeatureColorCommand { Owner = this, Callout = callout, Color = callout.GetLayerColor() };
        callout.SetLineColor(color);
        drawingContext.SetFramesColor(callout.GetStore(), color);
        undoManager.PropertyEdited(callout, PropertyType.LineColor);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetPolygon3D(StyledProjectItem item, ItemSequence polygon)
    {
        var state = new Polygon3DState { Owner = this, Source = item, Style = item.GetStrokeStyle() };
        item.SetPolygon3D(polygon);
        // The model keeps the polygon as given, while the drawing receives
        // GeometryExtensions5.ToClosedRing of it, so only the drawn boundary is turned into a
        // closed ring.
        drawingContext.SetBoundaryPoints(item.GetOwner(), GeometryExtensions5.ToClosedRing(polygon));
        undoManager.PropertyEdited(item, PropertyType.Polygon3D);
        ItemValidator.CanImportLayers(polygon);
        flushable.Flush();
        return state.BuildStyleDelegate;
    }

    private Func<Func<object>> SetPolygonColor(StyledProjectItem item, Color color)
    {
        var state = new BoundaryDeferral { Owner = this, Item = item, Color = item.GetStrokeColor() };
        item.SetLineColor(color);
        drawingContext.SetBoundaryColor(item.GetOwner(), color);
        undoManager.PropertyEdited(item, PropertyType.LineColor);
        flushable.Flush();
        return state.BuildBoundaryDelegate;
    }

    private Func<Func<object>> SetPolygonThickness(StyledProjectItem item, LineThickness thickness)
    {
        // As with SetLineThickness, Width is captured before the assignment below replaces it.
        var state = new PolygonThicknessState { Owner = this, Item = item, Thickness = item.Width };
        item.Width = thickness;
        drawingContext.SetBoundaryThickness(item.GetOwner(), thickness);
        undoManager.PropertyEdited(item, PropertyType.LineThickness);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetAreaAnnotationVisible(StyledProjectItem item, bool visible)
    {
        var state = new AreaAnnotationState { Owner = this, Source = item, Enabled = visible };
        item.SetShowAreaAnnotation(visible);
        undoManager.PropertyEdited(item, PropertyType.ShowAreaAnnotation);
        flushable.Flush();
        return state.BuildEnabledDelegate;
    }

    private Func<Func<object>> SetSlopeLineColor(DrawingPropertySet propertySet, Color color)
    {
        var state = new ProfileLineDeferral { Owner = this, Settings = propertySet, Color = propertySet.LineColor };
        propertySet.SetLineColor(color);
        // The slope line colour is not pushed to individual drawn items;
        // mapLayerUpdater.ApplyStyle re-applies the styling of the whole property set instead.
        mapLayerUpdater.ApplyStyle(propertySet);
        undoManager.PropertyEdited(propertySet, PropertyType.LineColor);
        flushable.Flush();
        return state.BuildProfileLineDelegate;
    }

    private Func<Func<object>> SetSlopeMeasurementStyle(DrawingPropertySet propertySet, SlopeMeasurementStyle slopeStyle)
    {
        var state = new SlopeMeasurementStyleState { Owner = this, Source = propertySet, SlopeStyle = propertySet.SlopeMeasurementStyle };
        propertySet.SetSlopeMeasurementStyle(slopeStyle);
        // The new slope style is always stored and recorded for undo, but the map layer is
        // restyled only when the set currently measures slope. For any other MeasurementKind, no
        // restyle happens here.
        if (propertySet.MeasurementType == MeasurementKind.Slope)
        {
            mapLayerUpdater.ApplyStyle(propertySet);
        }
        undoManager.PropertyEdited(propertySet, PropertyType.SlopeMeasurementStyle);
        flushable.Flush();
        return state.BuildSlopeStyleDelegate;
    }

    private Func<Func<object>> SetSlopeAnnotationColor(DrawingPropertySet propertySet, Color color)
    {
        var state = new ItemColorCommand { Owner = this, PropertySet = propertySet, Color = propertySet.AnnotationColor };
        propertySet.SetAnnotationColor(color);
        // Every segment from GetAllSegments gets its label recoloured, and SetSlopeAnnotationSize
        // walks the same segments for label size.
        foreach (ChildItem segment in propertySet.GetAllSegments())
        {
            drawingContext.SetLabelColor(segment, color);
        }
        undoManager.PropertyEdited(propertySet, PropertyType.AnnotationColor);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetSlopeAnnotationSize(DrawingPropertySet propertySet, TextSize textSize)
    {
        var state = new SlopeAnnotationSizeState { Owner = this, Source = propertySet, TextSize = propertySet.AnnotationSize };
        propertySet.SetAnnotationSize(textSize);
        foreach (ChildItem segment in propertySet.GetAllSegments())
        {
            drawingContext.SetLabelSize(segment, textSize);
        }
        undoManager.PropertyEdited(propertySet, PropertyType.AnnotationSize);
        flushable.Flush();
        return state.BuildTextSizeValueDelegate;
    }

    private Func<Func<object>> AddVolumeHistoryEntry(FillElement element, MeasurementRecord2 entry)
    {
        var state = new RouteDeferral { Owner = this, Fill = element, Record = entry };
        // The entry is appended to the element's own volume history collection, and the state
        // keeps both the element and that entry.
        element.GetVolumeHistory().Add(entry);
        undoManager.PropertyEdited(element, PropertyType.VolumeHistory);
        flushable.Flush();
        return state.BuildRouteDelegate;
    }

    private Func<Func<object>> SetVolumeHistoryEntryEnabled(FillElement element, MeasurementRecord2 entry, bool enabled)
    {
        var state = new FeatureVisibilityCommand { Owner = this, Element = element, Entry = entry, Enabled = enabled };
        // The flag is written on the entry itself through SetDirty; the element only serves as the
        // target of the VolumeHistory undo notification.
        entry.SetDirty(enabled);
        undoManager.PropertyEdited(element, PropertyType.VolumeHistory);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> RemoveVolumeHistoryEntry(FillElement element, MeasurementRecord2 entry)
    {
        var state = new KeyCommand { Owner = this, Element = element, Entry = entry };
        // Removal works on the same history collection that AddVolumeHistoryEntry appends to.
        element.GetVolumeHistory().Remove(entry);
        undoManager.PropertyEdited(element, PropertyType.VolumeHistory);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetVolumeAnnotationVisible(CutFillStyleSettings settings, bool visible)
    {
        var state = new VisibilityClosure { Owner = this, Source = settings, Hidden = visible };
        settings.SetShowVolumeAnnotation(visible);
        undoManager.PropertyEdited(settings, PropertyType.ShowVolumeAnnotation);
        flushable.Flush();
        return state.BuildVisibilityDelegate;
    }

    private Func<Func<object>> SetStockpileVolumeAnnotationVisible(LayerNode node, bool visible)
    {
        var state = new OptionalFlagClosure { Owner = this, Source = node, Hidden = visible };
        node.SetShowVolumeAnnotation(visible);
        undoManager.PropertyEdited(node, PropertyType.ShowVolumeAnnotation);
        flushable.Flush();
        return state.BuildOptionalFlagDelegate;
    }

    private Func<Func<object>> SetSpotHeightAnnotationsVisible(CutFillStyleSettings settings, bool visible)
    {
        var state = new SpotHeightAnnotationState { Owner = this, Settings = settings, Hidden = visible };
        settings.SetShowSpotHeightAnnotations(visible);
        undoManager.PropertyEdited(settings, PropertyType.ShowSpotHeightAnnotations);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetSpotHeightSpacing(CutFillStyleSettings settings, double spacing)
    {
        // The undo state records the value returned by GetSpotHeightSpacing as its Scale, and that captured
        // value is what the returned delegate carries.
        var state = new ScaleClosure { Owner = this, Source = settings, Scale = settings.GetSpotHeightSpacing() };
        settings.SetSpotHeightSpacing(spacing);
        undoManager.PropertyEdited(settings, PropertyType.SpotHeightSpacing);
        flushable.Flush();
        return state.BuildScaleDelegate;
    }

    private Func<Func<object>> SetWaterLevel(AreaItemData data, double waterLevel)
    {
        // GetWaterLevel is read before SetWaterLevel so the state keeps the prior level, and
        // ApplyLayer then refreshes the data's map layer after the new level is set.
        var state = new ValueCommand { Owner = this, Data = data, Value = data.GetWaterLevel() };
        data.SetWaterLevel(waterLevel);
        mapLayerUpdater.ApplyLayer(data);
        undoManager.PropertyEdited(data, PropertyType.WaterLevel);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetStockpileMaterial(LayerNode node, int? material)
    {
        // The previous material comes from GetOptionalIndex. A null material is passed straight to
        // SetStockpileMaterial, and ApplyFilter re-applies the node's filter only after the value
        // is stored.
        var state = new ContourDeferral { Owner = this, Source = node, Material = node.GetOptionalIndex() };
        node.SetStockpileMaterial(material);
        mapLayerUpdater.ApplyFilter(node);
        undoManager.PropertyEdited(node, PropertyType.StockpileMaterial);
        flushable.Flush();
        return state.BuildContourDelegate;
    }

    private Func<Func<object>> SetTinLineColor(TinSurfaceStyle style, Color color)
    {
        var state = new BackgroundColorClosure { Owner = this, Source = style, Color = style.TinLineColor };
        style.TinLineColor = color;
        // The tin feature list is walked while holding the payload lock from objectSource, so that other
        // code taking the same lock cannot change the drawn features mid-update. The contour and
        // thickness methods below use the same lock.
        lock (objectSource.GetPayload())
        {
            foreach (IActiveSelectionView feature in style.GetTinFeatures())
            {
                drawingContext.SetBoundaryColor(feature, color);
            }
        }
        undoManager.PropertyEdited(style, PropertyType.TinLineColor);
        flushable.Flush();
        return state.BuildBackgroundColorDelegate;
    }

    private Func<Func<object>> SetTinLineThickness(TinSurfaceStyle style, LineThickness thickness)
    {
        var state = new ShapeThicknessCommand { Owner = this, Shape = style, Thickness = style.TinLineThickness };
        // The thickness is written to the style before the locked loop, so each drawn TIN feature
        // gets the same value the style now holds.
        style.TinLineThickness = thickness;
        lock (objectSource.GetPayload())
        {
            foreach (IActiveSelectionView feature in style.GetTinFeatures())
            {
                drawingContext.SetBoundaryThickness(feature, thickness);
            }
        }
        undoManager.PropertyEdited(style, PropertyType.TinLineThickness);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetContourLineColor(TinSurfaceStyle style, Color color)
    {
        var state = new ContourLineColorState { Owner = this, Style = style, Color = style.ContourLineColor };
        // Contour colour uses GetContourFeatures rather than GetTinFeatures, so TIN lines keep
        // their own colour.
        style.ContourLineColor = color;
        lock (objectSource.GetPayload())
        {
            foreach (IActiveSelectionView feature in style.GetContourFeatures())
            {
                drawingContext.SetBoundaryColor(feature, color);
            }
        }
        undoManager.PropertyEdited(style, PropertyType.ContourLineColor);
        flushable.Flush();
        return state.BuildItemColorDelegate;
    }

    private Func<Func<object>> SetContourInterval(TinSurfaceStyle style, double interval)
    {
        var state = new ContourIntervalState { Owner = this, Source = style, Interval = style.ContourInterval };
        style.ContourInterval = interval;
        // Contour features are rebuilt only while contours are shown. With contours hidden, only
        // the stored interval and the undo record change.
        if (style.ShowSurfaceContours)
        {
            // The rebuild runs after ContourInterval is assigned, so CreateSurfaceContours is
            // called on a style that already holds the new interval.
            List<IActiveSelectionView> features = featureLookup.CreateSurfaceContours(style);
            mapLayerUpdater.RemoveRecords(style, features);
        }
        undoManager.PropertyEdited(style, PropertyType.ContourInterval);
        flushable.Flush();
        return state.BuildRotationDelegate;
    }

    private Func<Func<object>> SetSurfaceTinVisible(TinSurfaceStyle style, bool visible)
    {
        // ShowSurfaceTin is captured before it is overwritten. The TIN features are then rebuilt
        // after the flag is written, whatever its new value.
        var state = new ShapeVisibilityCommand { Owner = this, Style = style, Visible = style.ShowSurfaceTin };
        style.ShowSurfaceTin = visible;
        List<IActiveSelectionView> features = featureLookup.CreateSurfaceTin(style);
        mapLayerUpdater.AddRecords(style, features);
        undoManager.PropertyEdited(style, PropertyType.ShowSurfaceTin);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetSurfaceContoursVisible(TinSurfaceStyle style, bool visible)
    {
        var state = new EnabledCommand { Owner = this, Style = style, Visible = style.ShowSurfaceContours };
        style.ShowSurfaceContours = visible;
        List<IActiveSelectionView> features = featureLookup.CreateSurfaceContours(style);
        mapLayerUpdater.RemoveRecords(style, features);
        undoManager.PropertyEdited(style, PropertyType.ShowSurfaceContours);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetTinSurface(TinSurfaceStyle style, Surface2 surface)
    {
        // The new surface is assigned before either rebuild, so both feature sets are derived from
        // it: contour features first, then TIN features.
        var state = new SourceOptionsCommand { Owner = this, Style = style, Options = style.Tin };
        style.Tin = surface;
        List<IActiveSelectionView> contourFeatures = featureLookup.CreateSurfaceContours(style);
        mapLayerUpdater.RemoveRecords(style, contourFeatures);
        List<IActiveSelectionView> tinFeatures = featureLookup.CreateSurfaceTin(style);
        mapLayerUpdater.AddRecords(style, tinFeatures);
        undoManager.PropertyEdited(style, PropertyType.Tin);
        flushable.Flush();
        return state.CreateDelegate;
    }

    private Func<Func<object>> SetClipPolygon(AnchorSource source, ReadOnlyPointList polygon)
    {
        var state = new ClipPolygonState { Owner = this, Source = source };
        // As in ApplyTextSize, the change goes through a visitor, but this one is given
        // mapLayerUpdater, so any layer update happens inside the visit rather than in this
        // method.
        var visitor = new ValueChangeVisitor(mapLayerUpdater, polygon);
        source.Accept(visitor);
        // Key is filled from the visitor's values after the visit, not read from the source
        // beforehand.
        state.Key = visitor.GetValues();
        // The ClipPolygon edit is reported only when the visitor reports a modification, and the
        // cast requires the AnchorSource to implement IPropertyProvider.
        if (visitor.IsModified())
        {
            var provider = (IPropertyProvider)source;
            undoManager.PropertyEdited(provider, PropertyType.ClipPolygon);
        }
        flushable.Flush();
        return state.BuildKeyedDelegate;
    }
}
