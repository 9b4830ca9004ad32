/*
 * Records undoable edits and removals of drawing items for an undo manager, and builds new point
 * items. Each property builder reads the current value into a closure object, writes the new
 * value, reports the edited property to undoManager and flushes; it returns the closure's
 * delegate. Each Remove overload reads the item's current order from orderResolver and casts the
 * item to one concrete type. It passes both to a matching builder and records the returned
 * delegate with undoManager. Those builders hand the item to itemAcceptor, report it to
 * undoManager, put its order back and flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory
    : IItemCountStream
    , IStyleWriter
    , IEntityVisitor
    , IItemFactory
{
    /// <summary>
    /// Keeps the item's current offset Z in the closure, applies offsetZ, reports
    /// PropertyType.OffsetZ to undoManager and flushes; the closure's BuildRatioDelegate is
    /// returned so the caller can record it.
    /// </summary>
    private Func<Func<object>> BuildOffsetZChange(SurveyItem2 item, double offsetZ)
    {
        var closure = new OffsetZClosure();
        closure.Owner = this;
        closure.Source = item;
        // The value kept for restore is read through GetOffsetZ, and
        // it must be captured before SetOffsetZ below overwrites the item.
        closure.Ratio = closure.Source.GetOffsetZ();
        closure.Source.SetOffsetZ(offsetZ);
        // The edit is reported only after the setter has run, so undoManager sees the item already
        // holding the new value.
        undoManager.PropertyEdited(closure.Source, PropertyType.OffsetZ);
        // Flush runs last, after both the write and the undo notification.
        flushable.Flush();
        return closure.BuildRatioDelegate;
    }

    /// <summary>
    /// Follows the same capture, set, report and flush order for a layer's image transparency; the
    /// previous value is kept in the closure's Scale field.
    /// </summary>
    private Func<Func<object>> BuildTransparencyChange(BorderNode layer, float transparency)
    {
        var closure = new ScaledSourceCommand();
        closure.Owner = this;
        closure.Node = layer;
        closure.Scale = closure.Node.GetImageTransparency();
        closure.Node.SetImageTransparency(transparency);
        // The property reported is ImageTransparency, the same kind that the cut/fill settings
        // builder reports for its own target.
        undoManager.PropertyEdited(closure.Node, PropertyType.ImageTransparency);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Captures the layer's NoDataColor property before assigning the new colour; unlike most
    /// builders here, it uses a property rather than a get/set method pair.
    /// </summary>
    private Func<Func<object>> BuildNoDataColorChange(BorderNode layer, Color color)
    {
        var closure = new NoDataColorClosure();
        closure.Owner = this;
        closure.Source = layer;
        closure.OldColor = closure.Source.NoDataColor;
        closure.Source.NoDataColor = color;
        undoManager.PropertyEdited(closure.Source, PropertyType.ImageNoDataColor);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Applies a new no-data tolerance byte to a layer, keeping the earlier tolerance so the
    /// returned delegate has it.
    /// </summary>
    private Func<Func<object>> BuildNoDataToleranceChange(BorderNode layer, byte tolerance)
    {
        var closure = new FlagsCommand();
        closure.Owner = this;
        closure.Source = layer;
        // The value kept for restore is read through GetNoDataTolerance; the
        // closure's Tolerance field holds whatever that returns.
        closure.Tolerance = closure.Source.GetNoDataTolerance();
        closure.Source.SetNoDataTolerance(tolerance);
        undoManager.PropertyEdited(closure.Source, PropertyType.ImageNoDataTolerance);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Replaces an element's nullable reference state id. A null referenceStateId is passed to
    /// SetReferenceStateId unchanged, and a null previous id is kept as null in Limit.
    /// </summary>
    private Func<Func<object>> BuildReferenceStateChange(FillElement element, int? referenceStateId)
    {
        var closure = new LimitCommand();
        closure.Owner = this;
        closure.Source = element;
        closure.Limit = closure.Source.GetReferenceStateId();
        closure.Source.SetReferenceStateId(referenceStateId);
        undoManager.PropertyEdited(closure.Source, PropertyType.ReferenceStateId);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Uses the same pattern for the transparency of cut/fill style settings; the earlier value
    /// goes into the closure's Transparency field.
    /// </summary>
    private Func<Func<object>> BuildSurfaceTransparencyChange(CutFillStyleSettings settings, float transparency)
    {
        var closure = new SurfaceTransparencyClosure();
        closure.Owner = this;
        closure.Source = settings;
        closure.Transparency = closure.Source.GetImageTransparency();
        closure.Source.SetImageTransparency(transparency);
        undoManager.PropertyEdited(closure.Source, PropertyType.ImageTransparency);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Changes all four cut and fill difference bounds as one edit and returns a single delegate
    /// for them.
    /// </summary>
    private Func<Func<object>> BuildCutFillDifferenceChange(CutFillStyleSettings settings, double minCutDifference, double maxCutDifference, double minFillDifference, double maxFillDifference)
    {
        var closure = new BoundsCommand();
        closure.Owner = this;
        closure.Target = settings;
        // The four snapshots come from GetMinCutDifference, GetMaxCutDifference,
        // GetMinFillDifference and GetMaxFillDifference, and the command restores from these four
        // fields.
        closure.Left = closure.Target.GetMinCutDifference();
        closure.Top = closure.Target.GetMaxCutDifference();
        closure.Right = closure.Target.GetMinFillDifference();
        closure.Bottom = closure.Target.GetMaxFillDifference();
        // All four getters have already run at this point, so none of the snapshot values can come
        // from a setter below.
        closure.Target.SetMinCutDifference(minCutDifference);
        closure.Target.SetMaxCutDifference(maxCutDifference);
        closure.Target.SetMinFillDifference(minFillDifference);
        closure.Target.SetMaxFillDifference(maxFillDifference);
        // One PropertyEdited call is made for each bound, in the same min cut, max cut, min fill,
        // max fill order as the setters.
        undoManager.PropertyEdited(closure.Target, PropertyType.MinCutDifference);
        undoManager.PropertyEdited(closure.Target, PropertyType.MaxCutDifference);
        undoManager.PropertyEdited(closure.Target, PropertyType.MinFillDifference);
        undoManager.PropertyEdited(closure.Target, PropertyType.MaxFillDifference);
        // One flush covers all four writes, rather than one flush after each setter.
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Replaces the four cut/fill gradient colours together and returns one delegate for them all.
    /// </summary>
    private Func<Func<object>> BuildCutFillColorChange(CutFillStyleSettings settings, Color minCutColor, Color maxCutColor, Color minFillColor, Color maxFillColor)
    {
        var closure = new ColorizeCommand();
        closure.Owner = this;
        closure.Target = settings;
        // The snapshot takes the current min/max cut and fill colours (GetMinCutColor,
        // GetMaxCutColor, GetMinFillColor, GetMaxFillColor) before the setters below write the new
        // ones; the closure restores from these captured values.
        closure.FillColor = closure.Target.GetMinCutColor();
        closure.StrokeColor = closure.Target.GetMaxCutColor();
        closure.TextColor = closure.Target.GetMinFillColor();
        closure.OutlineColor = closure.Target.GetMaxFillColor();
        closure.Target.SetMinCutColor(minCutColor);
        closure.Target.SetMaxCutColor(maxCutColor);
        closure.Target.SetMinFillColor(minFillColor);
        closure.Target.SetMaxFillColor(maxFillColor);
        // Four notifications are sent, one for each colour property, after every setter has run.
        undoManager.PropertyEdited(closure.Target, PropertyType.MinCutColor);
        undoManager.PropertyEdited(closure.Target, PropertyType.MaxCutColor);
        undoManager.PropertyEdited(closure.Target, PropertyType.MinFillColor);
        undoManager.PropertyEdited(closure.Target, PropertyType.MaxFillColor);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Removal for point elements. The order is read before the builder runs so the builder can
    /// write the same slot back. The cast to PointSymbolItem throws InvalidCastException for any
    /// other implementation.
    /// </summary>
    void IEntityVisitor.Remove(PointElement item)
    {
        var index = orderResolver.GetOrder(item);
        // If the cast yields null, the builder's EnsureNotNull throws before anything reaches
        // itemAcceptor.
        var updater = BuildPointChange((PointSymbolItem)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Handles styled items as PolylineProperties, with no BeginChange scope, so the single Record
    /// call is made directly.
    /// </summary>
    void IEntityVisitor.Remove(IStyledItem item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildLineChange((PolylineProperties)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Handles stroke style providers by casting to StyledProjectItem and going through the polygon
    /// builder.
    /// </summary>
    void IEntityVisitor.Remove(IStrokeStyleProvider item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildPolygonChange((StyledProjectItem)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Works as the overloads above do, but the order lookup, build and Record all run inside one
    /// BeginChange scope. The using statement disposes the scope even if a step throws.
    /// </summary>
    void IEntityVisitor.Remove(IMarkerStyle item)
    {
        using (undoManager.BeginChange())
        {
            var index = orderResolver.GetOrder(item);
            var updater = BuildTextChange((TinSurfaceStyle)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Before removal, publishes the area the item covers on itemChangesSubject. The whole sequence
    /// runs inside one BeginChange scope.
    /// </summary>
    void IEntityVisitor.Remove(IScalableItem item)
    {
        using (undoManager.BeginChange())
        {
            // The coordinate system is built from the item's name, the document's coordinate
            // system and the item's offset Z. The offset is narrowed from double to float, so fine
            // differences in Z are lost here.
            using (var grid = coordinateSystemFactory.CreateCoordinateSystem(item.GetName(), documentModel.GetCoordinateSystem(), (float)item.GetOffsetZ()))
            {
                // The bounds are turned into a Rectangle2 footprint and paired with the item's
                // height. Subscribers get this tuple before the item is passed to the builder.
                itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(GeometryExtensions.Footprint(grid.GetBounds()), item.GetHeight()));
            }
            // The grid has already been disposed here; only the published footprint is kept from
            // it.
            var index = orderResolver.GetOrder(item);
            var updater = BuildLineBatchChange((SurveyItem2)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Border layers are removed inside a BeginChange scope but, unlike terrain or scalable items,
    /// publish no changed area.
    /// </summary>
    void IEntityVisitor.Remove(IColorLayer item)
    {
        using (undoManager.BeginChange())
        {
            var index = orderResolver.GetOrder(item);
            var updater = BuildAreaChange((BorderNode)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Publishes the bounding box of the item's terrain source mesh together with its height, then
    /// removes the item through the BranchItemModel builder.
    /// </summary>
    void IEntityVisitor.Remove(ITerrainSource item)
    {
        using (undoManager.BeginChange())
        {
            itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(MeshExtensions.GetBoundingBox(item.GetTerrainSource()), item.GetHeight()));
            var index = orderResolver.GetOrder(item);
            var updater = BuildItemChange((BranchItemModel)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Publishes the shape made from the item's geometry and its height, then removes it through
    /// the SurveyItem overload of BuildItemChange.
    /// </summary>
    void IEntityVisitor.Remove(IDocumentModel2 item)
    {
        using (undoManager.BeginChange())
        {
            itemChangesSubject.OnNext(new Tuple<Rectangle2, int>(GeometryExtensions5.ToShape(item.GetGeometry()), item.GetHeight()));
            var index = orderResolver.GetOrder(item);
            var updater = BuildItemChange((SurveyItem)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Picks the DrawingPropertySet overload of BuildItemChange by casting; no scope and no area
    /// notification are used.
    /// </summary>
    void IEntityVisitor.Remove(AccountEvent item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildItemChange((DrawingPropertySet)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Casts to PositionedItem so overload resolution picks the builder that returns
    /// BuildRouteLineDelegate.
    /// </summary>
    void IEntityVisitor.Remove(PositionItem item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildItemChange((PositionedItem)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Cut/fill style settings are removed inside a BeginChange scope through BuildSymbolChange.
    /// </summary>
    void IEntityVisitor.Remove(ICompositeItem item)
    {
        using (undoManager.BeginChange())
        {
            var index = orderResolver.GetOrder(item);
            var updater = BuildSymbolChange((CutFillStyleSettings)item, index);
            undoManager.Record(updater);
        }
    }

    /// <summary>
    /// Layer nodes go through the contour builder, with no scope around the single Record call.
    /// </summary>
    void IEntityVisitor.Remove(IScopedItem item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildContourChange((LayerNode)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Casts to BorderElement and uses the grid builder.
    /// </summary>
    void IEntityVisitor.Remove(IPointSymbol item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildGridChange((BorderElement)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Casts to Callout and uses the elevation builder.
    /// </summary>
    void IEntityVisitor.Remove(IStyledLayer item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildElevationChange((Callout)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Casts to AreaItemData and uses the spot builder.
    /// </summary>
    void IEntityVisitor.Remove(AreaResult item)
    {
        var index = orderResolver.GetOrder(item);
        var updater = BuildSpotChange((AreaItemData)item, index);
        undoManager.Record(updater);
    }

    /// <summary>
    /// Generic entry point: the item's own Accept call picks the overload above that matches its
    /// kind.
    /// </summary>
    void IEntityVisitor.Remove(IPropertyProvider item)
    {
        ApplyItem(item);
    }

    /// <summary>
    /// Processes a snapshot of the sequence, so the caller's collection is enumerated only once.
    /// Passing null makes ToList throw ArgumentNullException, and an empty sequence does nothing.
    /// </summary>
    void IEntityVisitor.Remove(IEnumerable<IPropertyProvider> items)
    {
        var remaining = items.ToList();
        // Takes items from the front until the list is empty. For A, B, C this calls ApplyItem on
        // A, then B, then C, so items go in their original order.
        while (remaining.Any())
        {
            ApplyItem(remaining[0]);
            remaining.RemoveAt(0);
        }
    }

    /// <summary>
    /// Guard shared by every add builder below. It runs after the closure has its item and order
    /// but before any call that uses the item.
    /// </summary>
    private static void EnsureNotNull(IPropertyProvider item)
    {
        if (item == null)
        {
            // The exception message comes from StringResolver rather than being written here.
            throw new ArgumentNullException(StringResolver.ResolveString(-1973093885));
        }
    }

    /// <summary>
    /// Add builders share one order: store item and index in the closure, check for null, pass the
    /// item to itemAcceptor.Accept, register it, restore its index, then flush. The index is written after
    /// registration so it reflects the slot read by the visitor.
    /// </summary>
    private Func<Func<object>> BuildPointChange(PointSymbolItem item, int index)
    {
        var closure = new CountClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Count = index;
        EnsureNotNull(closure.Source);
        // The item reaches itemAcceptor only after the null check has passed.
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Count);
        flushable.Flush();
        return closure.BuildCountDelegate;
    }

    private Func<Func<object>> BuildLineChange(PolylineProperties item, int index)
    {
        var closure = new LevelClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Level = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Level);
        flushable.Flush();
        return closure.BuildLevelDelegate;
    }

    private Func<Func<object>> BuildPolygonChange(StyledProjectItem item, int index)
    {
        var closure = new LayerCountCommand();
        closure.Owner = this;
        closure.Source = item;
        closure.Index = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    private Func<Func<object>> BuildTextChange(TinSurfaceStyle item, int index)
    {
        var closure = new CountCommand();
        closure.Owner = this;
        closure.Source = item;
        closure.Index = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// The closure field here is Item rather than Source, and the returned delegate is
    /// BuildGridDelegate; the steps are otherwise the same as in the other add builders.
    /// </summary>
    private Func<Func<object>> BuildLineBatchChange(SurveyItem2 item, int index)
    {
        var closure = new GridDeferral();
        closure.Owner = this;
        closure.Item = item;
        closure.Index = index;
        EnsureNotNull(closure.Item);
        itemAcceptor.Accept(closure.Item);
        undoManager.ItemRemoved(closure.Item);
        orderResolver.SetOrder(closure.Item, closure.Index);
        flushable.Flush();
        return closure.BuildGridDelegate;
    }

    private Func<Func<object>> BuildAreaChange(BorderNode item, int index)
    {
        var closure = new TextBatchClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Weight = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Weight);
        flushable.Flush();
        return closure.BuildWeightDelegate;
    }

    private Func<Func<object>> BuildSymbolChange(CutFillStyleSettings item, int index)
    {
        var closure = new AreaChangeClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Depth = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Depth);
        flushable.Flush();
        return closure.BuildDepthDelegate;
    }

    /// <summary>
    /// One of four BuildItemChange overloads; the parameter type picks which closure class and
    /// which returned delegate are used.
    /// </summary>
    private Func<Func<object>> BuildItemChange(BranchItemModel item, int index)
    {
        var closure = new SurfaceDeferral();
        closure.Owner = this;
        closure.Branch = item;
        closure.Index = index;
        EnsureNotNull(closure.Branch);
        itemAcceptor.Accept(closure.Branch);
        undoManager.ItemRemoved(closure.Branch);
        orderResolver.SetOrder(closure.Branch, closure.Index);
        flushable.Flush();
        return closure.BuildSurfaceDelegate;
    }

    private Func<Func<object>> BuildItemChange(SurveyItem item, int index)
    {
        var closure = new SequenceClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Sequence = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Sequence);
        flushable.Flush();
        return closure.BuildSequenceDelegate;
    }

    private Func<Func<object>> BuildItemChange(DrawingPropertySet item, int index)
    {
        var closure = new ItemIndexCommand();
        closure.Owner = this;
        closure.Item = item;
        closure.Index = index;
        EnsureNotNull(closure.Item);
        itemAcceptor.Accept(closure.Item);
        undoManager.ItemRemoved(closure.Item);
        orderResolver.SetOrder(closure.Item, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Although it shares a name with the other BuildItemChange overloads, this one returns the
    /// closure's BuildRouteLineDelegate.
    /// </summary>
    private Func<Func<object>> BuildItemChange(PositionedItem item, int index)
    {
        var closure = new MarkerChangeClosure();
        closure.Owner = this;
        closure.Item = item;
        closure.Index = index;
        EnsureNotNull(closure.Item);
        itemAcceptor.Accept(closure.Item);
        undoManager.ItemRemoved(closure.Item);
        orderResolver.SetOrder(closure.Item, closure.Index);
        flushable.Flush();
        return closure.BuildRouteLineDelegate;
    }

    private Func<Func<object>> BuildContourChange(LayerNode item, int index)
    {
        var closure = new ContourChangeClosure();
        closure.Owner = this;
        closure.Layer = item;
        closure.Index = index;
        EnsureNotNull(closure.Layer);
        itemAcceptor.Accept(closure.Layer);
        undoManager.ItemRemoved(closure.Layer);
        orderResolver.SetOrder(closure.Layer, closure.Index);
        flushable.Flush();
        return closure.BuildTraverseDelegate;
    }

    private Func<Func<object>> BuildGridChange(BorderElement item, int index)
    {
        var closure = new GridChangeClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Index = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    private Func<Func<object>> BuildElevationChange(Callout item, int index)
    {
        var closure = new ElevationChangeClosure();
        closure.Owner = this;
        closure.Source = item;
        closure.Index = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    private Func<Func<object>> BuildSpotChange(AreaItemData item, int index)
    {
        var closure = new SetIndexCommand();
        closure.Owner = this;
        closure.Source = item;
        closure.Index = index;
        EnsureNotNull(closure.Source);
        itemAcceptor.Accept(closure.Source);
        undoManager.ItemRemoved(closure.Source);
        orderResolver.SetOrder(closure.Source, closure.Index);
        flushable.Flush();
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Passes the item to eventForwarder, which calls the Remove overload for its kind.
    /// </summary>
    private void ApplyItem(IPropertyProvider item)
    {
        item.Accept(eventForwarder);
    }

    /// <summary>
    /// Creates a point item and records it for undo. It returns null, recording nothing, when
    /// ItemValidator rejects the location.
    /// </summary>
    PointElement IItemFactory.CreatePointStyle(string descriptor, int? number, int layerId, int terrainStateId, bool isVisible, Vector32 location, PointSymbolShape symbolShape, PointSymbolSize symbolSize, Color symbolColor, bool showNameAnnotation, bool showElevationAnnotation, bool showXyAnnotation, Color? annotationColor, TextSize? annotationSize)
    {
        // The single location is wrapped in a one-element array because CanImportLayers takes a
        // collection.
        if (!ItemValidator.CanImportLayers(new[] { location }))
        {
            return null;
        }

        // Defaults are filled in only when some annotation is shown. For example,
        // showElevationAnnotation true with no colour and size Large gives Black and Large. With
        // every flag false, a null colour and size stay null.
        if (showNameAnnotation || showElevationAnnotation || showXyAnnotation)
        {
            if (!annotationColor.HasValue)
            {
                annotationColor = Colors.Black;
            }
            if (!annotationSize.HasValue)
            {
                annotationSize = TextSize.Normal;
            }
        }

        // Each value is stored as a typed ItemProperty under its PropertyType key. IsLoaded always
        // starts as false, whatever the caller passed.
        var point = new PointSymbolItem(new List<ItemProperty>
        {
            new ItemProperty<string>(PropertyType.Descriptor, descriptor),
            new ItemProperty<int?>(PropertyType.Number, number),
            new ItemProperty<int>(PropertyType.LayerId, layerId),
            new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
            new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
            new ItemProperty<Vector32>(PropertyType.Location, location),
            new ItemProperty<PointSymbolShape>(PropertyType.SymbolShape, symbolShape),
            new ItemProperty<PointSymbolSize>(PropertyType.SymbolSize, symbolSize),
            new ItemProperty<Color>(PropertyType.SymbolColor, symbolColor),
            new ItemProperty<bool>(PropertyType.ShowNameAnnotation, showNameAnnotation),
            new ItemProperty<bool>(PropertyType.ShowElevationAnnotation, showElevationAnnotation),
            new ItemProperty<bool>(PropertyType.ShowXyAnnotation, showXyAnnotation),
            new ItemProperty<bool>(PropertyType.IsLoaded, false),
            new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor),
            new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize)
        }.ToArray());

        // A new order is taken for the item before the deferred creation is built, so the recorded
        // delegate carries that slot.
        var index = orderResolver.NextOrder();
        var updater = DeferPointItem(point, index);
        undoManager.Record(updater);
        // Flush runs after Record, so the new point is returned only once its creation has been
        // recorded and flushed.
        flushable.Flush();
        return point;
    }
}
