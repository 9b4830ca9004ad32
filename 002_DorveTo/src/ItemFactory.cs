/*
 * Applies edits to drawing items, styles and volume settings, and records each edit with the undo
 * manager. Each IStyleWriter setter casts its argument to a concrete type, and an argument of
 * another type throws InvalidCastException. The setter then calls a builder that applies the new
 * value at once and returns a delegate, which it hands to undoManager.Record. Every builder shown
 * saves state into a holder object whose Owner is this, reports PropertyEdited, calls Flush and
 * returns a delegate bound to that holder. Some setters open a BeginChange scope and first push
 * the item's changed bounds and height into itemChangesSubject, which ItemChanges exposes to
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
    /// <summary>
    /// Passed to VisibilityApplier and ColorStyleVisitor, so visibility and annotation colour
    /// changes are applied through it.
    /// </summary>
    private readonly EdgeColorizer drawingContext;
    private readonly IObjectSource objectSource;
    private readonly IDocumentModel documentModel;
    /// <summary>
    /// Flushed after a builder or SetStyleSource has changed an item and reported the edit, so
    /// pending state is pushed out once per edit.
    /// </summary>
    private readonly IFlushable flushable;
    private readonly IOrderResolver orderResolver;
    private readonly ITextFormatter textFormatter;
    private readonly IAttachable attachable;
    private readonly IMapLayerUpdater mapLayerUpdater;
    private readonly IItemAcceptor itemAcceptor;
    private readonly FeatureLookup featureLookup;
    /// <summary>
    /// Checked by SetGeometry before a point is moved; a location it rejects leaves the point
    /// unchanged and records nothing.
    /// </summary>
    private readonly IImportValidator ItemValidator;
    private readonly IUndoManager undoManager;
    private readonly ICoordinateSystemFactory2 coordinateSystemFactory;
    private readonly EventForwarder eventForwarder;
    /// <summary>
    /// The same object as itemChangesSubject, typed only as an observable, and it is what
    /// ItemChanges hands out.
    /// </summary>
    private readonly IObservable<Tuple<Rectangle2, int>> itemChanges;
    /// <summary>
    /// Receives (bounds, height) pairs from SetItemChecked, SetItemDepth, SetAnchorPoint and
    /// SetRotation, always inside their BeginChange scope and before the matching update is built.
    /// </summary>
    private readonly ISubject<Tuple<Rectangle2, int>> itemChangesSubject = new Subject<Tuple<Rectangle2, int>>();
    public ItemFactory(EdgeColorizer drawingContext,
                       IObjectSource objectSource,
                       IDocumentModel documentModel,
                       IFlushable flushable,
                       IOrderResolver orderResolver,
                       ITextFormatter textFormatter,
                       IAttachable attachable,
                       IMapLayerUpdater mapLayerUpdater,
                       IItemAcceptor itemAcceptor,
                       FeatureLookup featureLookup,
                       IImportValidator itemValidator,
                       IUndoManager undoManager,
                       ICoordinateSystemFactory2 coordinateSystemFactory)
    {
        this.drawingContext = drawingContext;
        this.objectSource = objectSource;
        this.documentModel = documentModel;
        this.flushable = flushable;
        this.orderResolver = orderResolver;
        this.textFormatter = textFormatter;
        this.attachable = attachable;
        this.mapLayerUpdater = mapLayerUpdater;
        this.itemAcceptor = itemAcceptor;
        this.featureLookup = featureLookup;
        this.ItemValidator = itemValidator;
        this.undoManager = undoManager;
        this.coordinateSystemFactory = coordinateSystemFactory;
        this.eventForwarder = new EventForwarder(this);
        // Points the public stream at the subject, so subscribers see every OnNext the setters
        // push.
        this.itemChanges = this.itemChangesSubject;
    }
    /// <summary>
    /// Returns the stream that carries the changed bounds and item height pushed by the setters. A
    /// System.Reactive Subject does not replay, so a subscriber receives only pairs pushed after it
    /// subscribes.
    /// </summary>
    IObservable<Tuple<Rectangle2, int>> IItemCountStream.ItemChanges()
    {
        return this.itemChanges;
    }
    /// <summary>
    /// Returns early, without opening an undo scope or pushing bounds, when the item is not a
    /// VisibilityItem or already has the requested visibility. A repeated click therefore records
    /// nothing.
    /// </summary>
    void IStyleWriter.SetItemChecked(IPropertyProvider item, bool isVisible)
    {
        VisibilityItem visibilityItem;
        if ((visibilityItem = item as VisibilityItem) is null)
            return;
        if (visibilityItem.IsVisible == isVisible)
            return;
        // The BeginChange scope spans the bounds notification and the recorded update, and the
        // using block disposes it even if a step throws.
        using (this.undoManager.BeginChange())
        {
            if (item is IAttachable2 attachableItem)
            {
                // The ChangeRecord is built from the document's current coordinate system, and the
                // item attaches to it so its changed bounds can be read. The bounds are pushed
                // before BuildVisibilityUpdate changes visibility.
                var changeRecord = new ChangeRecord(this.coordinateSystemFactory, this.documentModel.GetCoordinateSystem());
                attachableItem.Attach(changeRecord);
                this.itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(changeRecord.GetChangedBounds(), item.GetHeight()));
            }
            var update = this.BuildVisibilityUpdate(item, isVisible);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetItemLabel(IPropertyProvider item, string label)
    {
        var update = this.BuildDescriptorUpdate(item, label);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetItemIndex(IPropertyProvider item, int? index)
    {
        var update = this.BuildNumberUpdate(item, index);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Passes the value to BuildLayerIdUpdate, so this setter changes the element's layer id
    /// through ElementBase.SetLayerId.
    /// </summary>
    void IStyleWriter.SetItemWidth(IPropertyProvider item, int layerId)
    {
        var update = this.BuildLayerIdUpdate(item, layerId);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Passes the value to BuildTerrainStateUpdate, which writes it with ElementBase.SetHeight and
    /// reports it as TerrainStateId.
    /// </summary>
    void IStyleWriter.SetItemHeight(IPropertyProvider item, int terrainState)
    {
        var update = this.BuildTerrainStateUpdate(item, terrainState);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Unlike SetItemChecked, there is no early return here, so an IAttachable2 item pushes its
    /// bounds even when readOrder is unchanged. Only PropertyEdited is skipped in that case, inside
    /// BuildReadOrderUpdate.
    /// </summary>
    void IStyleWriter.SetItemDepth(IPropertyProvider item, int readOrder)
    {
        using (this.undoManager.BeginChange())
        {
            if (item is IAttachable2 attachableItem)
            {
                var changeRecord = new ChangeRecord(this.coordinateSystemFactory, this.documentModel.GetCoordinateSystem());
                attachableItem.Attach(changeRecord);
                this.itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(changeRecord.GetChangedBounds(), item.GetHeight()));
            }
            var update = this.BuildReadOrderUpdate(item, readOrder);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetTextVisible(IStyleOverride styleOverride, bool value)
    {
        var update = this.BuildShowNameUpdate(styleOverride, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetTextColor(IStyleOverride styleOverride, Color? value)
    {
        var update = this.BuildAnnotationColorUpdate(styleOverride, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetTextSize(IStyleOverride styleOverride, TextSize? value)
    {
        var update = this.ApplyTextSize(styleOverride, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// The single location is wrapped in a one-element array to match the validator's list input. A
    /// rejected location is dropped silently, with no exception and no undo entry.
    /// </summary>
    void IStyleWriter.SetGeometry(PointElement point, Vector32 location)
    {
        if (this.ItemValidator.CanImportLayers(new[] { location }))
        {
            var update = this.ApplyLocation((PointSymbolItem)point, location);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetPointColor(PointElement point, Color value)
    {
        var update = this.ApplySymbolColor((PointSymbolItem)point, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPointShape(PointElement point, PointSymbolShape value)
    {
        var update = this.ApplySymbolShape((PointSymbolItem)point, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPointSize(PointElement point, PointSymbolSize value)
    {
        var update = this.ApplySymbolSize((PointSymbolItem)point, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPointVisible(PointElement point, bool value)
    {
        var update = this.SetElevationAnnotationVisible((PointSymbolItem)point, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPointLabelVisible(PointElement point, bool value)
    {
        var update = this.SetXyAnnotationVisible((PointSymbolItem)point, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylinePoints(IPointSymbol symbol, IEnumerable<Vector32> points)
    {
        var update = this.SetMultipoints((BorderElement)symbol, points);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Replaces the geometry of the given items while keeping the symbol's point set free of
    /// duplicates. Points must hold at least items.Count entries, because the loop indexes it up to
    /// that count.
    /// </summary>
    void IStyleWriter.SetPolylineItems(IPointSymbol symbol, IReadOnlyList<IPlottedItem> items, IReadOnlyList<Vector32> points)
    {
        // Starts from the symbol's current points and removes each item's current geometry, so an
        // item's old point does not block its own new point.
        var existingPoints = symbol.GetLayers().ToHashSet();
        var previousPoints = items
            .Select(item => (Vector32?)item.GetGeometry())
            .ToList();
        foreach (var previousPoint in previousPoints)
            existingPoints.Remove(previousPoint.Value);
        // Gives null for a target point that is already in the set, whether it is an untouched
        // point or one added earlier in this loop. For example, with layers {A,B,C}, items at B
        // and C and points [A,D], the set after removal is {A} and newPoints becomes [null,D].
        var newPoints = new List<Vector32?>(points.Count);
        for (int index = 0; index < items.Count; index++)
        {
            var point = points[index];
            if (existingPoints.Contains(point))
                newPoints.Add(null);
            else
            {
                existingPoints.Add(point);
                newPoints.Add(point);
            }
        }
        var update = this.ReplaceMultipoints((BorderElement)symbol, previousPoints, newPoints);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// The items are copied into a HashSet, so duplicates count once. When their distinct count
    /// equals the element's layer count, a grid change is recorded with the order from
    /// orderResolver, and no points are added.
    /// </summary>
    void IStyleWriter.SetPolylineSegments(IPointSymbol symbol, IEnumerable<IPlottedItem> items)
    {
        var element = (BorderElement)symbol;
        var distinctItems = new HashSet<IPlottedItem>(items);
        if (element.GetLayers().Count == distinctItems.Count)
        {
            var order = this.orderResolver.GetOrder(symbol);
            this.undoManager.Record(this.BuildGridChange(element, order));
            return;
        }
        // Reached when the counts differ. The items sequence is enumerated a second time here, and
        // every item's geometry is passed, duplicates included.
        var update = this.AddMultipoints(element, items.Select(item => item.GetGeometry()));
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylineColor(IPointSymbol symbol, Color value)
    {
        var update = this.SetMultipointSymbolColor((BorderElement)symbol, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylineMarkerShape(IPointSymbol symbol, PointSymbolShape value)
    {
        var update = this.SetMultipointSymbolShape((BorderElement)symbol, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylineMarkerSize(IPointSymbol symbol, PointSymbolSize value)
    {
        var update = this.SetMultipointSymbolSize((BorderElement)symbol, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylineClosed(IPointSymbol symbol, bool value)
    {
        var update = this.SetMultipointElevationAnnotation((BorderElement)symbol, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetPolylineVisible(IPointSymbol symbol, bool value)
    {
        var update = this.SetMultipointXyAnnotation((BorderElement)symbol, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLineGeometry(IStyledItem line, ItemList value)
    {
        var update = this.SetPolyline3D((PolylineProperties)line, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLineColor(IStyledItem line, Color value)
    {
        var update = this.SetLineColor((PolylineProperties)line, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLineThickness(IStyledItem line, LineThickness value)
    {
        var update = this.SetLineThickness((PolylineProperties)line, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetAreaGeometry(IStyledLayer layer, ReadOnlyFrameList value)
    {
        var update = this.SetProfileLine((Callout)layer, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetAreaColor(IStyledLayer layer, Color value)
    {
        var update = this.SetProfileLineColor((Callout)layer, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetCircleGeometry(IStrokeStyleProvider provider, ItemSequence value)
    {
        var projectItem = (StyledProjectItem)provider;
        var update = this.SetPolygon3D(projectItem, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetCircleColor(IStrokeStyleProvider provider, Color value)
    {
        var update = this.SetPolygonColor((StyledProjectItem)provider, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetCircleThickness(IStrokeStyleProvider provider, LineThickness value)
    {
        var update = this.SetPolygonThickness((StyledProjectItem)provider, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetCircleFilled(IStrokeStyleProvider provider, bool value)
    {
        var update = this.SetAreaAnnotationVisible((StyledProjectItem)provider, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Records nothing when both the current and the new TinLineColor alpha are zero, so a switch
    /// between two fully transparent colours is ignored. A current alpha of 0 and a new alpha of
    /// 128 is recorded. The colour is read through IMarkerStyle before the cast.
    /// </summary>
    void IStyleWriter.SetArrowColor(IMarkerStyle style, Color value)
    {
        if (style.TinLineColor.Alpha != 0 || value.Alpha != 0)
        {
            var update = this.SetTinLineColor((TinSurfaceStyle)style, value);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetArrowThickness(IMarkerStyle style, LineThickness value)
    {
        var update = this.SetTinLineThickness((TinSurfaceStyle)style, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Same transparency check as SetArrowColor, applied to ContourLineColor.
    /// </summary>
    void IStyleWriter.SetArrowHeadColor(IMarkerStyle style, Color value)
    {
        if (style.ContourLineColor.Alpha != 0 || value.Alpha != 0)
        {
            var update = this.SetContourLineColor((TinSurfaceStyle)style, value);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetContourInterval(IMarkerStyle style, double value)
    {
        var update = this.SetContourInterval((TinSurfaceStyle)style, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetArrowVisible(IMarkerStyle style, bool value)
    {
        var update = this.SetSurfaceTinVisible((TinSurfaceStyle)style, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetArrowFilled(IMarkerStyle style, bool value)
    {
        var update = this.SetSurfaceContoursVisible((TinSurfaceStyle)style, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetArrowGeometry(IMarkerStyle style, Surface2 value)
    {
        var update = this.SetTinSurface((TinSurfaceStyle)style, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSlopeColor(AccountEvent slope, Color value)
    {
        var update = this.SetSlopeLineColor((DrawingPropertySet)slope, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSlopeStyle(AccountEvent slope, SlopeMeasurementStyle value)
    {
        var update = this.SetSlopeMeasurementStyle((DrawingPropertySet)slope, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSlopeTextColor(AccountEvent slope, Color value)
    {
        var update = this.SetSlopeAnnotationColor((DrawingPropertySet)slope, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSlopeTextSize(AccountEvent slope, TextSize value)
    {
        var update = this.SetSlopeAnnotationSize((DrawingPropertySet)slope, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Sets the validated file directly and reports the edit, but records no undo delegate.
    /// SurveyItem2 is tested first, so an object of both types takes that branch, and other status
    /// types are ignored.
    /// </summary>
    void IStyleWriter.SetStyleSource(IInputStatus status, TextFlag file)
    {
        if (status is SurveyItem2 surveyItem)
        {
            surveyItem.SetValidatedFile(file);
            this.undoManager.PropertyEdited(surveyItem, PropertyType.ValidatedFileName);
            this.flushable.Flush();
            return;
        }
        if (status is BorderNode borderNode)
        {
            borderNode.SetValidatedFile(file);
            this.undoManager.PropertyEdited(borderNode, PropertyType.ValidatedFileName);
            this.flushable.Flush();
        }
    }
    void IStyleWriter.SetAnchorPoint(AnchorSource source, ReadOnlyPointList points)
    {
        // All updates below share one undo scope: the bounds notification, the re-enabling of
        // history entries and the clip polygon change.
        using (this.undoManager.BeginChange())
        {
            if (source is IAttachable2 attachableItem)
            {
                var changeRecord = new ChangeRecord(this.coordinateSystemFactory, this.documentModel.GetCoordinateSystem());
                attachableItem.Attach(changeRecord);
                // The source is cast to IPropertyProvider to read its height, so an IAttachable2
                // source without that interface throws here.
                this.itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(changeRecord.GetChangedBounds(), ((IPropertyProvider)source).GetHeight()));
            }
            if (source is FillElement fillElement)
            {
                // Every volume-history entry whose IsDirty is false is enabled and recorded as its
                // own update, before the clip polygon is set.
                foreach (var entry in fillElement.GetVolumeHistory().Where(entry => !entry.IsDirty))
                {
                    var entryUpdate = this.SetVolumeHistoryEntryEnabled(fillElement, entry, true);
                    this.undoManager.Record(entryUpdate);
                }
            }
            var update = this.SetClipPolygon(source, points);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetRotation(IScalableItem item, double offsetZ)
    {
        using (this.undoManager.BeginChange())
        {
            // A temporary coordinate system is built from the item's name, the document system and
            // the item's current offset, cast to float. Its footprint is pushed before the new
            // offsetZ is applied, and the using block disposes it afterwards.
            using (var grid = this.coordinateSystemFactory.CreateCoordinateSystem(item.GetName(), this.documentModel.GetCoordinateSystem(), (float)item.GetOffsetZ()))
            {
                this.itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(GeometryExtensions.Footprint(grid.GetBounds()), item.GetHeight()));
            }
            // The item must be a SurveyItem2 here, even though it arrives as IScalableItem.
            var update = this.BuildOffsetZChange((SurveyItem2)item, offsetZ);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetMarkerSize(IColorLayer layer, float value)
    {
        var update = this.BuildTransparencyChange((BorderNode)layer, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetMarkerColor(IColorLayer layer, Color value)
    {
        var update = this.BuildNoDataColorChange((BorderNode)layer, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetMarkerOpacity(IColorLayer layer, byte value)
    {
        var update = this.BuildNoDataToleranceChange((BorderNode)layer, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLayerIndex(HighlightFeature feature, int? value)
    {
        // Read-only features are skipped silently, with no undo entry.
        if (!feature.IsReadOnly())
        {
            var update = this.BuildReferenceStateChange((FillElement)feature, value);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetStrokeWidth(ICompositeItem item, float value)
    {
        var update = this.BuildSurfaceTransparencyChange((CutFillStyleSettings)item, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Keeps the fill band at least 0.01 wide by raising upperFill, and the cut band at least 0.01
    /// wide by lowering lowerCut. For example, lowerFill 2.0 and upperFill 1.5 give upperFill 2.01,
    /// and upperCut 5 and lowerCut 5.2 give lowerCut 4.99. lowerFill and upperCut are never
    /// changed.
    /// </summary>
    void IStyleWriter.SetBounds(ICompositeItem item, double upperCut, double lowerCut, double lowerFill, double upperFill)
    {
        upperFill = Math.Max(upperFill, lowerFill + 0.01);
        lowerCut = Math.Min(lowerCut, upperCut - 0.01);
        var update = this.BuildCutFillDifferenceChange((CutFillStyleSettings)item, upperCut, lowerCut, lowerFill, upperFill);
        this.undoManager.Record(update);
    }
    void IStyleWriter.RedrawCutFillCellMap(ICompositeItem item, Color first, Color second, Color third, Color fourth)
    {
        var update = this.BuildCutFillColorChange((CutFillStyleSettings)item, first, second, third, fourth);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLayerSource(HighlightFeature feature, MeasurementRecord2 entry)
    {
        var update = this.AddVolumeHistoryEntry((FillElement)feature, entry);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetLayerId(HighlightFeature feature, Guid id)
    {
        // Matches a volume-history entry by id. First throws InvalidOperationException when no
        // entry matches, and because the lookup comes before BeginChange, a miss opens no undo
        // scope. The matched entry is removed.
        var filter = new GuidMatchFilter();
        filter.Identifier = id;
        var fillElement = (FillElement)feature;
        var entry = fillElement.GetVolumeHistory().First(filter.MatchesIdentifier);
        using (this.undoManager.BeginChange())
        {
            var update = this.RemoveVolumeHistoryEntry(fillElement, entry);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetParentLayerId(HighlightFeature feature, Guid id)
    {
        // Same id lookup as SetLayerId, but done inside the undo scope, and the matched entry is
        // enabled rather than removed.
        var closure = new GuidMatchFilter();
        closure.Identifier = id;
        using (this.undoManager.BeginChange())
        {
            var fillElement = (FillElement)feature;
            var entry = fillElement.GetVolumeHistory().First(closure.MatchesIdentifier);
            var update = this.SetVolumeHistoryEntryEnabled(fillElement, entry, true);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetCompositeVisible(ICompositeItem item, bool value)
    {
        var update = this.SetVolumeAnnotationVisible((CutFillStyleSettings)item, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSpotHeightAnnotationsVisible(ICompositeItem item, bool value)
    {
        var update = this.SetSpotHeightAnnotationsVisible((CutFillStyleSettings)item, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetSpotHeightSpacing(ICompositeItem item, double value)
    {
        // Uses exact double equality, so the same spacing records nothing while any difference,
        // however small, records an update.
        if (value != item.GetSpotHeightSpacing())
        {
            var update = this.SetSpotHeightSpacing((CutFillStyleSettings)item, value);
            this.undoManager.Record(update);
        }
    }
    void IStyleWriter.SetDimensionOffset(AreaResult area, double value)
    {
        var update = this.SetWaterLevel((AreaItemData)area, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetAnnotationSize(IScopedItem item, int? value)
    {
        var update = this.SetStockpileMaterial((LayerNode)item, value);
        this.undoManager.Record(update);
    }
    void IStyleWriter.SetScopedVisible(IScopedItem item, bool value)
    {
        var update = this.SetStockpileVolumeAnnotationVisible((LayerNode)item, value);
        this.undoManager.Record(update);
    }
    /// <summary>
    /// Applies the visibility through a VisibilityApplier visitor, reports IsVisible, flushes, and
    /// returns a delegate bound to the deferral without invoking it. Unlike the number, name and
    /// layer builders, it stores the requested value in Hidden rather than a prior value.
    /// </summary>
    private Func<Func<object>> BuildVisibilityUpdate(IPropertyProvider item, bool isVisible)
    {
        var deferral = new ProfileDeferral();
        deferral.Owner = this;
        deferral.Properties = item;
        deferral.Hidden = isVisible;
        var visibilityApplier = new VisibilityApplier(this.drawingContext, isVisible);
        item.Accept(visibilityApplier);
        this.undoManager.PropertyEdited(item, PropertyType.IsVisible);
        this.flushable.Flush();
        return new Func<Func<object>>(deferral.BuildProfileDelegate);
    }
    /// <summary>
    /// The previous order is captured before SetOrder, so the closure holds the value to restore;
    /// swapping these two lines would store the new value. A null number is passed straight
    /// through.
    /// </summary>
    private Func<Func<object>> BuildNumberUpdate(IPropertyProvider item, int? number)
    {
        var closure = new NumberClosure();
        closure.Owner = this;
        closure.Source = item;
        var element = (ElementBase)item;
        closure.OptionalIndex = element.GetOrder();
        element.SetOrder(number);
        this.undoManager.PropertyEdited(item, PropertyType.Number);
        this.flushable.Flush();
        return new Func<Func<object>>(closure.BuildOptionalIndexDelegate);
    }
    /// <summary>
    /// Same capture-then-set order as BuildNumberUpdate, applied to the element's name.
    /// </summary>
    private Func<Func<object>> BuildDescriptorUpdate(IPropertyProvider item, string descriptor)
    {
        var closure = new DescriptorClosure();
        closure.Owner = this;
        closure.Kind = item;
        var element = (ElementBase)item;
        closure.PreviousName = element.GetName();
        element.SetName(descriptor);
        this.undoManager.PropertyEdited(item, PropertyType.Descriptor);
        this.flushable.Flush();
        return new Func<Func<object>>(closure.CreateDelegate);
    }
    /// <summary>
    /// Same capture-then-set order, applied to the layer id.
    /// </summary>
    private Func<Func<object>> BuildLayerIdUpdate(IPropertyProvider item, int layerId)
    {
        var closure = new LayerIdClosure();
        closure.Owner = this;
        closure.Source = item;
        var element = (ElementBase)item;
        closure.LayerId = element.GetLayerId();
        element.SetLayerId(layerId);
        this.undoManager.PropertyEdited(item, PropertyType.LayerId);
        this.flushable.Flush();
        return new Func<Func<object>>(closure.BuildLimitDelegate);
    }
    /// <summary>
    /// Captures the previous height, then calls itemAcceptor.Accept while the old height is still
    /// set. It writes the new height, then calls attachable.Attach, so those two calls see the item
    /// before and after the change.
    /// </summary>
    private Func<Func<object>> BuildTerrainStateUpdate(IPropertyProvider item, int terrainState)
    {
        var command = new KindSlotCommand();
        command.Owner = this;
        command.Kind = item;
        var element = (ElementBase)item;
        command.PreviousHeight = element.GetHeight();
        this.itemAcceptor.Accept(item);
        element.SetHeight(terrainState);
        this.attachable.Attach(item);
        this.undoManager.PropertyEdited(item, PropertyType.TerrainStateId);
        this.flushable.Flush();
        return new Func<Func<object>>(command.CreateDelegate);
    }
    /// <summary>
    /// The ItemVisitor carries the requested read order. The builder stores the visitor's resulting
    /// read order in the command and reports PropertyEdited only when the visitor reports a change,
    /// but it flushes in every case.
    /// </summary>
    private Func<Func<object>> BuildReadOrderUpdate(IPropertyProvider item, int readOrder)
    {
        var command = new KindIndexCommand();
        command.Owner = this;
        command.Item = item;
        var readOrderVisitor = new ItemVisitor(readOrder);
        item.Accept(readOrderVisitor);
        command.Index = readOrderVisitor.GetCurrentReadOrder();
        if (readOrderVisitor.GetChanged())
            this.undoManager.PropertyEdited(item, PropertyType.ReadOrder);
        this.flushable.Flush();
        return new Func<Func<object>>(command.CreateDelegate);
    }
    /// <summary>
    /// The state seen by the synchronizer goes into Invert. PropertyEdited is reported only when
    /// the synchronizer says it applied the value, and styleOverride must then also be an
    /// IPropertyProvider or the cast throws.
    /// </summary>
    private Func<Func<object>> BuildShowNameUpdate(IStyleOverride styleOverride, bool value)
    {
        var deferral = new ProfileRefDeferral();
        deferral.Owner = this;
        deferral.Source = styleOverride;
        var synchronizer = new StateSynchronizer(value);
        styleOverride.Accept(synchronizer);
        deferral.Invert = synchronizer.GetObservedState();
        if (synchronizer.GetWasApplied())
            this.undoManager.PropertyEdited((IPropertyProvider)styleOverride, PropertyType.ShowNameAnnotation);
        this.flushable.Flush();
        return new Func<Func<object>>(deferral.BuildProfileRefDelegate);
    }
    /// <summary>
    /// A null colour is passed to the visitor unchanged. The colour it reports is stored for the
    /// delegate, and an AnnotationColor edit is reported only when the visitor says the colour
    /// changed.
    /// </summary>
    private Func<Func<object>> BuildAnnotationColorUpdate(IStyleOverride styleOverride, Color? value)
    {
        var closure = new AnnotationColorClosure();
        closure.Owner = this;
        closure.Source = styleOverride;
        var colorVisitor = new ColorStyleVisitor(this.drawingContext, value);
        styleOverride.Accept(colorVisitor);
        closure.Color = colorVisitor.GetCurrentColor();
        if (colorVisitor.IsColorChanged())
            this.undoManager.PropertyEdited((IPropertyProvider)styleOverride, PropertyType.AnnotationColor);
        this.flushable.Flush();
        return new Func<Func<object>>(closure.BuildOptionalColorDelegate);
    }
}
