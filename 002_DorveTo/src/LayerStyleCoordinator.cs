/*
 * Keeps a selection editor in step with project data, using one entry per item index. It builds
 * item entries from layer geometry through `CreateItemEntry`, and grid layouts from labels through
 * `CreateGridLayout`. These are fed to the editor at startup and whenever document, name or
 * project-item events arrive. `OnOperations` sorts each batch of project-item operations by item
 * kind and property. Label-based changes then go to `RemoveRegions`, and layer-based changes go to
 * `AddRegions`. Both run regions through `ExpandRegions`, which replaces the count-valued "all"
 * index with every index in the item set before the editor is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Domain.Property;
using ToolkitColor = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Holds no mutable state of its own beyond the injected services, so each handler reads current
/// values from the providers when it runs.
/// </summary>
internal sealed class LayerStyleCoordinator
{
    /// <summary>
    /// Property types whose change marks a composite item as affected when the operation is not
    /// itself an item change; lookups use LINQ `Contains`, a linear scan.
    /// </summary>
    private static readonly PropertyType[] CompositeProperties =
    {
        PropertyType.IsVisible, PropertyType.ReadOrder, PropertyType.ClipPolygon, PropertyType.ImageTransparency,
        PropertyType.MinCutColor, PropertyType.MaxCutColor, PropertyType.MinFillColor, PropertyType.MaxFillColor,
        PropertyType.MinCutDifference, PropertyType.MaxCutDifference, PropertyType.MinFillDifference,
        PropertyType.MaxFillDifference, PropertyType.ReferenceStateId, PropertyType.ReferenceTin
    };

    /// <summary>
    /// Properties that mark a color layer as affected; checked only when the layer's validated-file
    /// flag is set.
    /// </summary>
    private static readonly PropertyType[] ColorLayerProperties =
    {
        PropertyType.ReadOrder, PropertyType.IsVisible, PropertyType.ClipPolygon, PropertyType.ImageTransparency,
        PropertyType.ImageNoDataColor, PropertyType.ImageNoDataTolerance
    };

    /// <summary>
    /// Properties that mark a scalable item as affected; like color layers, checked only when the
    /// validated-file flag is set.
    /// </summary>
    private static readonly PropertyType[] ScalableProperties =
    {
        PropertyType.IsVisible, PropertyType.ReadOrder, PropertyType.ClipPolygon, PropertyType.OffsetZ
    };

    /// <summary>
    /// Properties that mark a terrain source as affected.
    /// </summary>
    private static readonly PropertyType[] TerrainProperties =
    {
        PropertyType.ReadOrder, PropertyType.IsVisible, PropertyType.TinTerrainModifierType, PropertyType.Tin
    };

    /// <summary>
    /// Properties that mark a document item as affected.
    /// </summary>
    private static readonly PropertyType[] DocumentProperties =
    {
        PropertyType.ReadOrder, PropertyType.IsVisible, PropertyType.Polygon2D, PropertyType.Offset
    };

    private readonly ISelectionEditor _selectionEditor;
    private readonly IDocumentModel _documentModel;
    private readonly IHorizontalSystemProvider _horizontalSystemProvider;
    private readonly IDataProvider _dataProvider;
    private readonly ICoordinateSystemFactory2 _coordinateSystemFactory;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IItemResolver2 _itemResolver;
    private readonly IPagedSource _pagedSource;

    /// <summary>
    /// The drawing-state source is not stored; it is used only to subscribe `OnOperations` to
    /// project-item operations.
    /// </summary>
    public LayerStyleCoordinator(
        IDrawingStateSource drawingStateSource, IPagedSource pagedSource, IDocumentModel documentModel,
        ISelectionEditor selectionEditor, IHorizontalSystemProvider horizontalSystemProvider, IDataProvider dataProvider,
        ICoordinateSystemFactory2 coordinateSystemFactory, IEventStreamProvider eventStreamProvider,
        IItemResolver2 itemResolver)
    {
        _pagedSource = pagedSource;
        _selectionEditor = selectionEditor;
        _documentModel = documentModel;
        _horizontalSystemProvider = horizontalSystemProvider;
        _dataProvider = dataProvider;
        _coordinateSystemFactory = coordinateSystemFactory;
        _eventStreamProvider = eventStreamProvider;
        _itemResolver = itemResolver;

        // Seeds the editor for the current index before any subscription exists, with the same
        // add-entry/remove-layout pair that `RefreshIndex` and `RefreshAll` use.
        _selectionEditor.AddItem(CreateItemEntry(_eventStreamProvider.GetIndex()));
        _selectionEditor.RemoveItem(CreateGridLayout(_eventStreamProvider.GetIndex()));

        drawingStateSource.GetProjectItemOperations().Subscribe(OnOperations);
        documentModel.ForChanged().Subscribe(_ => RefreshAll());
        eventStreamProvider.ValueChanges().Subscribe(OnValueChanged);
        eventStreamProvider.StatusChanges().Subscribe(OnStatusChanged);
        // Only the index part of a name change is used; the index is rebuilt as in `RefreshIndex`.
        eventStreamProvider.NameChanges().Subscribe(change => RefreshIndex(change.Item1));
        eventStreamProvider.BooChanges().Subscribe(_ => ResetSelection());
    }

    private void SelectIndex(int index)
    {
        _selectionEditor.SetSelectedIndex(index);
    }

    /// <summary>
    /// Expands "all" regions, then drops the grid layout of each distinct index the provider still
    /// has. After that it removes the weighted regions whose rectangle is non-null. Entries with a
    /// null rectangle only trigger the per-index step.
    /// </summary>
    private void RemoveRegions(IReadOnlyList<Tuple<Rectangle2, int>> regions)
    {
        regions = ExpandRegions(regions);

        var indices = regions
            .Select(region => region.Item2)
            .Distinct()
            .Where(index => _eventStreamProvider.HasIndex(index));
        foreach (var index in indices)
        {
            _selectionEditor.RemoveItem(CreateGridLayout(index));
        }

        // File-name changes arrive as tuples with a null rectangle, so they are filtered out here
        // and never reach the weighted call.
        regions = regions.Where(region => region != null && region.Item1 != null).ToList();
        if (regions.Any())
        {
            _selectionEditor.RemoveWeightedItems(regions);
        }
    }

    /// <summary>
    /// Builds a grid layout for one index with the document tolerance and axes. It uses a fully
    /// transparent color and opaque black as its two colors. Its style objects are produced lazily
    /// by the factory from `CreateStyleFactory`.
    /// </summary>
    private GridLayout CreateGridLayout(int index)
    {
        var tolerance = _documentModel.ToleranceMeters();
        var styles = CreateStyleFactory(index);
        return new GridLayout(index, tolerance, ToolkitColor.FromArgb(0, 0, 0, 0), ToolkitColor.FromRgb(0, 0, 0),
            _documentModel.GetAxisX(), _documentModel.GetAxisY(), styles);
    }

    /// <summary>
    /// Labels are read and visited now, but style subscriptions are only created when the returned
    /// function is called. Each call yields a fresh list.
    /// </summary>
    private Func<IList<IDisposableSubscription>> CreateStyleFactory(int index)
    {
        var labels = _dataProvider.GetLabels(index);
        var markerFactory = new MarkerFactory(_pagedSource, _coordinateSystemFactory, _eventStreamProvider, _itemResolver,
            _horizontalSystemProvider.GetHorizontalSystem());
        var styleFactories = new List<Func<IDisposableSubscription>>();
        foreach (var label in labels)
        {
            // One marker factory is shared by all labels, so its builder is read right after each
            // `Accept`. Labels for which it yields no builder are skipped.
            label.Accept(markerFactory);
            if (markerFactory.GetBuilder() != null)
            {
                styleFactories.Add(markerFactory.GetBuilder());
            }
        }

        return () =>
        {
            IList<IDisposableSubscription> styles = new List<IDisposableSubscription>();
            foreach (var styleFactory in styleFactories)
            {
                // Null builders were already excluded when the list was filled, so this check only
                // guards the list as it stands.
                if (styleFactory == null)
                {
                    continue;
                }
                styles.Add(styleFactory());
            }
            return styles;
        };
    }

    /// <summary>
    /// Mirrors `CreateStyleFactory` for layers. Each layer is attached to one shared geometry
    /// visitor, and its result factory is read right after `Attach`. The event subscribers are
    /// created only when the returned function runs.
    /// </summary>
    private Func<IList<IEventSubscriber>> CreateLayerFactory(int index)
    {
        var layers = _dataProvider.GetLayers(index);
        var visitor = new GeometryVisitor(_coordinateSystemFactory, _documentModel.GetCoordinateSystem());
        var layerFactories = new List<Func<IEventSubscriber>>();
        foreach (var layer in layers)
        {
            layer.Attach(visitor);
            if (visitor.GetResultFactory() != null)
            {
                layerFactories.Add(visitor.GetResultFactory());
            }
        }

        return () =>
        {
            IList<IEventSubscriber> items = new List<IEventSubscriber>();
            foreach (var layerFactory in layerFactories)
            {
                if (layerFactory == null)
                {
                    continue;
                }
                items.Add(layerFactory());
            }
            return items;
        };
    }

    /// <summary>
    /// Builds an item entry from the document tolerance, elevation floor and axes. Its layers are
    /// deferred through `CreateLayerFactory`.
    /// </summary>
    private ItemEntry CreateItemEntry(int index)
    {
        var tolerance = _documentModel.ToleranceMeters();
        var floor = _documentModel.ElevationFloor();
        var layers = CreateLayerFactory(index);
        return new ItemEntry(index, tolerance, floor, _documentModel.GetAxisX(), _documentModel.GetAxisY(), layers);
    }

    private void RefreshIndex(int index)
    {
        _selectionEditor.AddItem(CreateItemEntry(index));
        _selectionEditor.RemoveItem(CreateGridLayout(index));
    }

    /// <summary>
    /// Same flow as `RemoveRegions`, but it adds an item entry for each distinct known index and
    /// adds the non-null weighted regions instead of removing them.
    /// </summary>
    private void AddRegions(IReadOnlyList<Tuple<Rectangle2, int>> regions)
    {
        regions = ExpandRegions(regions);

        var indices = regions
            .Select(region => region.Item2)
            .Distinct()
            .Where(index => _eventStreamProvider.HasIndex(index));
        foreach (var index in indices)
        {
            _selectionEditor.AddItem(CreateItemEntry(index));
        }

        regions = regions.Where(region => region != null && region.Item1 != null).ToList();
        if (regions.Any())
        {
            _selectionEditor.AddWeightedItems(regions);
        }
    }

    /// <summary>
    /// A region whose index equals `GetCount()` stands for all items. It is replaced by one tuple
    /// per index in the item set, each with the same rectangle. For example, if the count is 3 and
    /// the item set holds 0 and 2, (r, 3) becomes (r, 0), (r, 2). Other regions pass through in
    /// order.
    /// </summary>
    private IReadOnlyList<Tuple<Rectangle2, int>> ExpandRegions(IReadOnlyList<Tuple<Rectangle2, int>> regions)
    {
        var allIndex = _eventStreamProvider.GetCount();
        var itemSet = _eventStreamProvider.GetItemSet();
        var expanded = new List<Tuple<Rectangle2, int>>();
        foreach (var region in regions)
        {
            if (region.Item2 == allIndex)
            {
                foreach (var index in itemSet)
                {
                    expanded.Add(new Tuple<Rectangle2, int>(region.Item1, index));
                }
                continue;
            }
            expanded.Add(region);
        }
        return expanded;
    }

    private void ResetSelection()
    {
        _selectionEditor.ClearItems();
    }

    /// <summary>
    /// Rebuilds the entry and layout for every index the provider lists, with the same pair of
    /// calls as `RefreshIndex`.
    /// </summary>
    private void RefreshAll()
    {
        foreach (var index in _eventStreamProvider.GetItems())
        {
            _selectionEditor.AddItem(CreateItemEntry(index));
            _selectionEditor.RemoveItem(CreateGridLayout(index));
        }
    }

    /// <summary>
    /// Moves the page to the changed index. When the document has options, it sends the footprint
    /// of that envelope, tagged with the index, to the editor. The one list is passed to the add
    /// call first and then to the remove call.
    /// </summary>
    private void OnValueChanged(int index)
    {
        _selectionEditor.SetPageIndex(index);
        var envelope = _documentModel.GetOptions();
        if (envelope != null)
        {
            IReadOnlyList<Tuple<Rectangle2, int>> regions = new List<Tuple<Rectangle2, int>>
            {
                new Tuple<Rectangle2, int>(GeometryExtensions.Footprint(envelope), index)
            };
            _selectionEditor.AddWeightedItems(regions);
            _selectionEditor.RemoveWeightedItems(regions);
        }
    }

    /// <summary>
    /// Collects the affected sources per index into label and layer groups, then turns each group
    /// into regions. Item kinds are tested in a fixed order: composite, color layer, scalable,
    /// terrain, document. The first match ends the operation through `continue`, so an item
    /// implementing several interfaces is handled only as the first.
    /// </summary>
    private void OnOperations(IReadOnlyList<IProjectItemOperation> operations)
    {
        var labelSources = new Dictionary<ILabelSource, HashSet<int>>();
        var layerSources = new Dictionary<IAttachable2, HashSet<int>>();
        var labelFileIndices = new HashSet<int>();
        var layerFileIndices = new HashSet<int>();

        foreach (var operation in operations)
        {
            // By default the index comes from the operation's item context via `GetHeight`.
            var index = operation.GetItemContext().GetHeight();
            var descriptor = operation as IPropertyDescriptor;
            var affected = false;
            // A terrain-state change switches the index to the count sentinel and marks the
            // operation affected whatever property lists say, so `ExpandRegions` later fans it out
            // to every item.
            if (descriptor != null && descriptor.GetPropertyType() == PropertyType.TerrainStateId)
            {
                index = _eventStreamProvider.GetCount();
                affected = true;
            }

            var item = operation.GetItemContext();
            // Item handlers and `ActiveItem` operations count as changes to the whole item, so
            // they mark it affected without a property check.
            var isItemChange = operation is IProjectItemHandler || operation is ActiveItem;

            var composite = item as ICompositeItem;
            if (composite != null)
            {
                if (isItemChange)
                {
                    affected = true;
                }
                else if (descriptor != null && CompositeProperties.Contains(descriptor.GetPropertyType()))
                {
                    affected = true;
                }

                if (affected)
                {
                    Register(labelSources, (ILabelSource)composite, index);
                }
                continue;
            }

            var colorLayer = item as IColorLayer;
            if (colorLayer != null)
            {
                // Color layers without the validated-file flag are ignored entirely, even for item
                // changes or terrain-state changes.
                if (colorLayer.GetValidatedFileFlag())
                {
                    if (isItemChange)
                    {
                        affected = true;
                    }
                    else if (descriptor != null)
                    {
                        if (ColorLayerProperties.Contains(descriptor.GetPropertyType()))
                        {
                            affected = true;
                        }
                        else if (descriptor.GetPropertyType() == PropertyType.ValidatedFileName)
                        {
                            // A file-name change does not register the layer as a source. It only
                            // records the index, which later becomes a null-rectangle region that
                            // refreshes that index's grid layout.
                            labelFileIndices.Add(descriptor.GetItemContext().GetHeight());
                        }
                    }

                    if (affected)
                    {
                        Register(labelSources, (ILabelSource)colorLayer, index);
                    }
                }
                continue;
            }

            var scalable = item as IScalableItem;
            if (scalable != null)
            {
                if (scalable.GetValidatedFileFlag())
                {
                    if (isItemChange)
                    {
                        affected = true;
                    }
                    else if (descriptor != null)
                    {
                        if (ScalableProperties.Contains(descriptor.GetPropertyType()))
                        {
                            affected = true;
                        }
                        else if (descriptor.GetPropertyType() == PropertyType.ValidatedFileName)
                        {
                            // As for color layers, a file-name change only records the index, here
                            // for an item-entry refresh via `AddRegions`.
                            layerFileIndices.Add(descriptor.GetItemContext().GetHeight());
                        }
                    }

                    if (affected)
                    {
                        Register(layerSources, (IAttachable2)scalable, index);
                    }
                }
                continue;
            }

            var terrain = item as ITerrainSource;
            if (terrain != null)
            {
                if (isItemChange)
                {
                    affected = true;
                }
                else if (descriptor != null && TerrainProperties.Contains(descriptor.GetPropertyType()))
                {
                    affected = true;
                }

                if (affected)
                {
                    Register(layerSources, (IAttachable2)terrain, index);
                }
                continue;
            }

            var document = item as IDocumentModel2;
            if (document != null)
            {
                if (isItemChange)
                {
                    affected = true;
                }
                else if (descriptor != null && DocumentProperties.Contains(descriptor.GetPropertyType()))
                {
                    affected = true;
                }

                if (affected)
                {
                    Register(layerSources, (IAttachable2)document, index);
                }
            }
        }

        // Label sources feed grid-layout removal. One evaluator is reused, so its selection is
        // read right after each `Accept` and paired with every index registered for that source.
        if (labelSources.Count > 0 || labelFileIndices.Count > 0)
        {
            var evaluator = new SelectionEvaluator2(_coordinateSystemFactory, _horizontalSystemProvider);
            var regions = new List<Tuple<Rectangle2, int>>();
            foreach (var pair in labelSources)
            {
                pair.Key.Accept(evaluator);
                foreach (var index in pair.Value)
                {
                    regions.Add(new Tuple<Rectangle2, int>(evaluator.GetSelection(), index));
                }
            }
            foreach (var index in labelFileIndices)
            {
                regions.Add(new Tuple<Rectangle2, int>(null, index));
            }
            RemoveRegions(regions);
        }

        if (layerSources.Count > 0 || layerFileIndices.Count > 0)
        {
            var handler = new SurveyResultHandler(_coordinateSystemFactory, _horizontalSystemProvider);
            var regions = new List<Tuple<Rectangle2, int>>();
            foreach (var pair in layerSources)
            {
                // The handler is reused across sources, so GetResult is read right after each
                // Attach.
                pair.Key.Attach(handler);
                foreach (var index in pair.Value)
                {
                    regions.Add(new Tuple<Rectangle2, int>(handler.GetResult(), index));
                }
            }
            foreach (var index in layerFileIndices)
            {
                regions.Add(new Tuple<Rectangle2, int>(null, index));
            }
            AddRegions(regions);
        }
    }

    /// <summary>
    /// Groups indices per source; a source seen in several operations is evaluated once, and
    /// repeated indices for it collapse in the set.
    /// </summary>
    private static void Register<TKey>(Dictionary<TKey, HashSet<int>> sources, TKey source, int index)
    {
        if (!sources.ContainsKey(source))
        {
            sources.Add(source, new HashSet<int>());
        }
        sources[source].Add(index);
    }

    /// <summary>
    /// Only the index of a status change is used; the string part is ignored.
    /// </summary>
    private void OnStatusChanged(Tuple<int, string> change)
    {
        SelectIndex(change.Item1);
    }
}
