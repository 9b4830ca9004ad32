/*
 * Builds new drawing items from plain arguments and registers each one with shared collaborators:
 * an order resolver, an undo manager, an attach target and a flush target. Each Create method
 * packs its values into an array of typed properties, takes the next order number and passes the
 * item to a matching Defer helper. That helper stamps the order on the item, reports the item as
 * created and attaches it. It then returns a method of a small closure object as a delegate, which
 * the Create method records with the undo manager before calling Flush. The nested closure classes
 * each capture the factory plus one or two values, so that a later call runs a factory method with
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed partial class ItemFactory : IItemCountStream, IStyleWriter, IEntityVisitor, IItemFactory
{
    /// <summary>
    /// Creates a multipoint symbol item from a set of point ids. It returns null without creating
    /// or registering anything when the ids are missing, empty or rejected by the validator.
    /// </summary>
    IPointSymbol IItemFactory.CreatePointSet(string descriptor,
                                             int? number,
                                             int layerId,
                                             int terrainStateId,
                                             bool isVisible,
                                             PointSymbolShape pointSymbolShape,
                                             PointSymbolSize pointSymbolSize,
                                             Color pointColor,
                                             bool showNameAnnotation,
                                             bool showElevationAnnotation,
                                             bool showXyAnnotation,
                                             IReadOnlyCollection<Vector32> pointIds,
                                             Color? annotationColor,
                                             TextSize? annotationSize)
    {
        // A null collection and an empty collection are handled the same way. Both end the call
        // before any order number is consumed.
        if (pointIds == null || !pointIds.Any()) { return null; }
        // The validator receives a list copy of the ids. A rejection here also leaves the order
        // resolver and the undo manager untouched.
        if (!ItemValidator.CanImportLayers(pointIds.ToList())) { return null; }

        // Missing annotation settings get defaults only when at least one annotation is switched
        // on. For example, if showXyAnnotation is true, annotationColor is null and annotationSize
        // is Large, the item stores Black and Large. If all three flags are false, null values are
        // stored as null.
        if (showNameAnnotation || showElevationAnnotation || showXyAnnotation)
        {
            var color = annotationColor ?? Colors.Black;
            annotationColor = color;

            var size = annotationSize ?? TextSize.Normal;
            annotationSize = size;
        }

        // Maps each distinct point id to an empty value pair. Both halves of each pair are null
        // when the item is created.
        IDictionary<Vector32, ValuePair> vertices =
            new Dictionary<Vector32, ValuePair>();

        foreach (var id in pointIds)
        {
            // Duplicate ids are skipped instead of being passed to Add, which would throw on a
            // repeated key. For example, ids A, B, A produce two entries, A and B.
            if (vertices.ContainsKey(id))
                continue;
            vertices.Add(id, new ValuePair(null, null));
        }

        // All settings, including the deduplicated vertex map and the possibly defaulted
        // annotation values, are stored as typed properties keyed by PropertyType. IsLoaded always
        // starts as false.
        var saveData =
            new BorderElement(new List<ItemProperty>()
            {
                new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                new ItemProperty<int?>(PropertyType.Number, number),
                new ItemProperty<int>(PropertyType.LayerId, layerId),
                new ItemProperty<int>(PropertyType.TerrainStateId, terrainStateId),
                new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                new ItemProperty<IDictionary<Vector32, ValuePair>>(PropertyType.Multipoints, vertices),
                new ItemProperty<PointSymbolShape>(PropertyType.SymbolShape, pointSymbolShape),
                new ItemProperty<PointSymbolSize>(PropertyType.SymbolSize, pointSymbolSize),
                new ItemProperty<Color>(PropertyType.SymbolColor, pointColor),
                new ItemProperty<bool>(PropertyType.ShowNameAnnotation, showNameAnnotation),
                new ItemProperty<bool>(PropertyType.ShowElevationAnnotation, showElevationAnnotation),
                new ItemProperty<bool>(PropertyType.ShowXyAnnotation, showXyAnnotation),
                new ItemProperty<bool>(PropertyType.IsLoaded, false),
                new ItemProperty<Color?>(PropertyType.AnnotationColor, annotationColor),
                new ItemProperty<TextSize?>(PropertyType.AnnotationSize, annotationSize)
            }.ToArray());

        // The order number is taken before the Defer helper runs, because that helper assigns this
        // number to the item while it registers it.
        var number1 = orderResolver.NextOrder();
        // When this returns, the item already has its order, has been reported as created and has
        // been attached. Only then is the returned delegate recorded and Flush called, so the same
        // item reference is returned to the caller.
        Func<Func<object>> operation = DeferPointData(saveData, number1);
        undoManager.Record(operation);
        flushable.Flush();

        return saveData;
    }

    /// <summary>
    /// Creates a line item along a profile line. It returns null and registers nothing when the
    /// validator rejects the line's points.
    /// </summary>
    IStyledLayer IItemFactory.CreateColorLabel(
                                               string descriptor,
                                               int? number,
                                               int layerId,
                                               int terrainStateId,
                                               bool isVisible,
                                               ReadOnlyFrameList profileLine,
                                               Color lineColor,
                                               bool showNameAnnotation,
                                               Color? annotationColor,
                                               TextSize? annotationSize)
    {
        // The profile line is converted to a point list only for this check. The item itself
        // stores the original profileLine value.
        if (!ItemValidator.CanImportPoints(GeometryExtensions4.ToPointList(profileLine)))
        {
            return null;
        }

        // Unlike the point set, annotation color and size are stored exactly as passed, including
        // null, whether or not the name annotation is shown.
        var saveData = new Callout(
                                   new List<ItemProperty>()
                                   {
                                       new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                                       new ItemProperty<int?>(PropertyType.Number, number),
                                       new ItemProperty<int>(PropertyType.LayerId, layerId),
                                       new ItemProperty<int>(PropertyType.TerrainStateId,
                                           terrainStateId),
                                       new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                                       new ItemProperty<ReadOnlyFrameList>(PropertyType.ProfileLine, profileLine),
                                       new ItemProperty<bool>(PropertyType.IsLoaded, false),
                                       new ItemProperty<Color>(PropertyType.LineColor, lineColor),
                                       new ItemProperty<bool>(PropertyType.ShowNameAnnotation,
                                           showNameAnnotation),
                                       new ItemProperty<Color?>(PropertyType.AnnotationColor,
                                           annotationColor),
                                       new ItemProperty<TextSize?>(PropertyType.AnnotationSize,
                                           annotationSize)
                                   }.ToArray());

        // This follows the same sequence as the point set: next order, Defer helper, record, then
        // flush.
        var number2 = orderResolver.NextOrder();
        Func<Func<object>> operation = DeferLineData(saveData, number2);

        undoManager.Record(operation);
        flushable.Flush();

        return saveData;
    }

    /// <summary>
    /// Creates an area item from a water level and a point mesh. Nothing is checked first, so every
    /// call consumes an order number and registers an item.
    /// </summary>
    AreaResult IItemFactory.CreateDistanceLabel(
                                                string descriptor,
                                                int? number,
                                                int layerId,
                                                int terrainStateId,
                                                bool isVisible,
                                                double waterLevel,
                                                ReadOnlyPointList mesh)
    {
        // The mesh argument is stored under the ClipPolygon property. IsLoaded starts as false, as
        // it does for the other created items.
        var saveData = new AreaItemData(
                                        new List<ItemProperty>()
                                        {
                                            new ItemProperty<string>(PropertyType.Descriptor, descriptor),
                                            new ItemProperty<int?>(PropertyType.Number, number),
                                            new ItemProperty<int>(PropertyType.LayerId, layerId),
                                            new ItemProperty<int>(PropertyType.TerrainStateId,
                                                terrainStateId),
                                            new ItemProperty<double>(PropertyType.WaterLevel, waterLevel),
                                            new ItemProperty<ReadOnlyPointList>(PropertyType.ClipPolygon, mesh),
                                            new ItemProperty<bool>(PropertyType.IsVisible, isVisible),
                                            new ItemProperty<bool>(PropertyType.IsLoaded, false)
                                        }.ToArray());

        // This follows the same order, register, record and flush sequence as the other two Create
        // methods.
        var number3 = orderResolver.NextOrder();
        Func<Func<object>> operation = DeferAreaData(saveData, number3);
        undoManager.Record(operation);
        flushable.Flush();

        return saveData;
    }

    /// <summary>
    /// Each Defer helper below repeats one pattern. It captures the factory, the item and the index
    /// in a closure, sets the item's order to that index and reports the item as created. It then
    /// attaches the item and returns the closure's builder method as the delegate. Only the item
    /// type and the closure class differ.
    /// </summary>
    private Func<Func<object>> DeferPointItem(PointSymbolItem item, int index)
    {
        var closure = new MarginClosure { Owner = this, Source = item, Margin = index };
        orderResolver.SetOrder(closure.Source, closure.Margin);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildMarginDelegate;
    }

    private Func<Func<object>> DeferLineItem(PolylineProperties item, int index)
    {
        var closure = new LineBuildState { Owner = this, Item = item, Index = index };
        orderResolver.SetOrder(closure.Item, closure.Index);
        undoManager.ItemCreated(closure.Item);
        attachable.Attach(closure.Item);
        return closure.CreateDelegate;
    }

    private Func<Func<object>> DeferAreaItem(StyledProjectItem item, int index)
    {
        var closure = new AreaBuildState { Owner = this, Layer = item, Index = index };
        orderResolver.SetOrder(closure.Layer, closure.Index);
        undoManager.ItemCreated(closure.Layer);
        attachable.Attach(closure.Layer);
        return closure.CreateDelegate;
    }

    private Func<Func<object>> DeferTextItem(TinSurfaceStyle item, int index)
    {
        var closure = new TextBuildState { Owner = this, Source = item, Width = index };
        orderResolver.SetOrder(closure.Source, closure.Width);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildWidthDelegate;
    }

    private Func<Func<object>> DeferGridItem(SurveyItem2 item, int index)
    {
        var closure = new GridBuildState { Owner = this, Item = item, Index = index };
        orderResolver.SetOrder(closure.Item, closure.Index);
        undoManager.ItemCreated(closure.Item);
        attachable.Attach(closure.Item);
        return closure.CreateDelegate;
    }

    private Func<Func<object>> DeferProfileItem(BorderNode item, int index)
    {
        var closure = new IndexedClosure { Owner = this, Source = item, Index = index };
        orderResolver.SetOrder(closure.Source, closure.Index);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildIndexedDelegate;
    }

    private Func<Func<object>> DeferContourItem(CutFillStyleSettings item, int index)
    {
        var closure = new ContourBuildState { Owner = this, Target = item, Index = index };
        orderResolver.SetOrder(closure.Target, closure.Index);
        undoManager.ItemCreated(closure.Target);
        attachable.Attach(closure.Target);
        return closure.CreateDelegate;
    }

    private Func<Func<object>> DeferSurfaceItem(BranchItemModel item, int index)
    {
        var closure = new ExtentClosure { Owner = this, Source = item, Extent = index };
        orderResolver.SetOrder(closure.Source, closure.Extent);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildExtentDelegate;
    }

    private Func<Func<object>> DeferBoundaryItem(SurveyItem item, int index)
    {
        var closure = new BoundaryBuildState { Owner = this, Group = item, Index = index };
        orderResolver.SetOrder(closure.Group, closure.Index);
        undoManager.ItemCreated(closure.Group);
        attachable.Attach(closure.Group);
        return closure.CreateDelegate;
    }

    private Func<Func<object>> DeferProfileLineItem(DrawingPropertySet item, int index)
    {
        var closure = new PriorityClosure { Owner = this, Source = item, Priority = index };
        orderResolver.SetOrder(closure.Source, closure.Priority);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildPriorityDelegate;
    }

    private Func<Func<object>> DeferRouteItem(PositionedItem item, int index)
    {
        var closure = new RouteItemDeferral { Owner = this, Item = item, Index = index };
        orderResolver.SetOrder(closure.Item, closure.Index);
        undoManager.ItemCreated(closure.Item);
        attachable.Attach(closure.Item);
        return closure.BuildRouteItemDelegate;
    }

    private Func<Func<object>> DeferTraverseItem(LayerNode item, int index)
    {
        var closure = new TraverseSourceDeferral { Owner = this, Layer = item, Index = index };
        orderResolver.SetOrder(closure.Layer, closure.Index);
        undoManager.ItemCreated(closure.Layer);
        attachable.Attach(closure.Layer);
        return closure.BuildTraverseSourceDelegate;
    }

    /// <summary>
    /// Used by CreatePointSet. Its closure keeps the border element and its order number.
    /// </summary>
    private Func<Func<object>> DeferPointData(BorderElement item, int index)
    {
        var closure = new IndexCommand { Owner = this, Item = item, Index = index };
        orderResolver.SetOrder(closure.Item, closure.Index);
        undoManager.ItemCreated(closure.Item);
        attachable.Attach(closure.Item);
        return closure.CreateDelegate;
    }

    /// <summary>
    /// Used by CreateColorLabel. The order number is stored in the closure field named Timeout.
    /// </summary>
    private Func<Func<object>> DeferLineData(Callout item, int index)
    {
        var closure = new LineDataBuildState { Owner = this, Source = item, Timeout = index };
        orderResolver.SetOrder(closure.Source, closure.Timeout);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildTimeoutDelegate;
    }

    /// <summary>
    /// Used by CreateDistanceLabel. The order number is stored in the closure field named Offset.
    /// </summary>
    private Func<Func<object>> DeferAreaData(AreaItemData item, int index)
    {
        var closure = new AreaDataBuildState { Owner = this, Source = item, Offset = index };
        orderResolver.SetOrder(closure.Source, closure.Offset);
        undoManager.ItemCreated(closure.Source);
        attachable.Attach(closure.Source);
        return closure.BuildOffsetDelegate;
    }

    /// <summary>
    /// Invoking its delegate calls DeferTraverseItem, which registers the layer again at the stored
    /// index. It then yields the TraverseSourceDeferral delegate, since a Func of a Func converts
    /// to a Func of object.
    /// </summary>
    private sealed class ContourChangeClosure
    {
        public ItemFactory Owner;
        public LayerNode Layer;
        public int Index;

        internal Func<object> BuildTraverseDelegate()
        {
            return Owner.DeferTraverseItem(Layer, Index);
        }
    }

    private sealed class RouteDeferral
    {
        public ItemFactory Owner;
        public FillElement Fill;
        public MeasurementRecord2 Record;

        internal Func<object> BuildRouteDelegate()
        {
            return Owner.RemoveVolumeHistoryEntry(Fill, Record);
        }
    }

    /// <summary>
    /// The stored flag is inverted before it is passed on. For example, Hidden true reaches
    /// BuildVisibilityUpdate as false.
    /// </summary>
    private sealed class ProfileDeferral
    {
        public ItemFactory Owner;
        public IPropertyProvider Properties;
        public bool Hidden;

        internal Func<object> BuildProfileDelegate()
        {
            return Owner.BuildVisibilityUpdate(Properties, !Hidden);
        }
    }

    /// <summary>
    /// Produced by DeferTraverseItem. Its delegate passes the same layer and index to
    /// BuildContourChange.
    /// </summary>
    private sealed class TraverseSourceDeferral
    {
        public ItemFactory Owner;
        public LayerNode Layer;
        public int Index;

        internal Func<object> BuildTraverseSourceDelegate()
        {
            return Owner.BuildContourChange(Layer, Index);
        }
    }

    private sealed class MultipointShapeState
    {
        public ItemFactory Owner;
        public BorderElement Element;
        public PointSymbolShape Shape;

        internal Func<object> BuildPointSymbolDelegate()
        {
            return Owner.SetMultipointSymbolShape(Element, Shape);
        }
    }

    private sealed class ContourLineColorState
    {
        public ItemFactory Owner;
        public TinSurfaceStyle Style;
        public Color Color;

        internal Func<object> BuildItemColorDelegate()
        {
            return Owner.SetContourLineColor(Style, Color);
        }
    }

    private sealed class RouteItemDeferral
    {
        public ItemFactory Owner;
        public PositionedItem Item;
        public int Index;

        internal Func<object> BuildRouteItemDelegate()
        {
            return Owner.BuildItemChange(Item, Index);
        }
    }

    private sealed class BoundaryDeferral
    {
        public ItemFactory Owner;
        public StyledProjectItem Item;
        public Color Color;

        internal Func<object> BuildBoundaryDelegate()
        {
            return Owner.SetPolygonColor(Item, Color);
        }
    }

    /// <summary>
    /// Invoking its delegate reruns DeferSurfaceItem for the captured branch and index. The result
    /// is that helper's returned delegate.
    /// </summary>
    private sealed class SurfaceDeferral
    {
        public ItemFactory Owner;
        public BranchItemModel Branch;
        public int Index;

        internal Func<object> BuildSurfaceDelegate()
        {
            return Owner.DeferSurfaceItem(Branch, Index);
        }
    }

    /// <summary>
    /// Invoking its delegate reruns DeferRouteItem. That returns a RouteItemDeferral, whose
    /// delegate passes the same item and index to BuildItemChange.
    /// </summary>
    private sealed class MarkerChangeClosure
    {
        public ItemFactory Owner;
        public PositionedItem Item;
        public int Index;

        internal Func<object> BuildRouteLineDelegate()
        {
            return Owner.DeferRouteItem(Item, Index);
        }
    }

    private sealed class ContourDeferral
    {
        public ItemFactory Owner;
        public LayerNode Source;
        public int? Material;

        internal Func<object> BuildContourDelegate()
        {
            return Owner.SetStockpileMaterial(Source, Material);
        }
    }

    /// <summary>
    /// Invoking its delegate reruns DeferGridItem for the captured item and index.
    /// </summary>
    private sealed class GridDeferral
    {
        public ItemFactory Owner;
        public SurveyItem2 Item;
        public int Index;

        internal Func<object> BuildGridDelegate()
        {
            return Owner.DeferGridItem(Item, Index);
        }
    }

    private sealed class ProfileLineDeferral
    {
        public ItemFactory Owner;
        public DrawingPropertySet Settings;
        public Color Color;

        internal Func<object> BuildProfileLineDelegate()
        {
            return Owner.SetSlopeLineColor(Settings, Color);
        }
    }

    /// <summary>
    /// Holds static delegate fields, so every user of the class shares the same values. They are
    /// null until something assigns them. Instance is a single shared object created when the class
    /// is first used.
    /// </summary>
    [Serializable]
    private sealed class SymbolSelectors
    {
        public static Func<IPlottedItem, Vector32?> ItemIdSelector;
        public static Func<IPlottedItem, Vector32> PointIdSelector;
        public static Func<MeasurementRecord2, bool> ClipPredicate;
        public static readonly SymbolSelectors Instance = new SymbolSelectors();
    }

    /// <summary>
    /// Unlike ProfileDeferral, this passes the captured flag unchanged to BuildShowNameUpdate.
    /// </summary>
    private sealed class ProfileRefDeferral
    {
        public ItemFactory Owner;
        public IStyleOverride Source;
        public bool Invert;

        internal Func<object> BuildProfileRefDelegate()
        {
            return Owner.BuildShowNameUpdate(Source, Invert);
        }
    }

    private sealed partial class ScaledSourceCommand
    {
        public ItemFactory Owner;
        public BorderNode Node;
        public float Scale;
    }
}
