/*
 * Serves selection grouping and a cut/fill readout through IMeshBuilder. BuildMesh groups items
 * under their first resolvable item and caches the group in _selectionGroup. RebuildAsync only
 * runs the injected startable's Initialize. GetLabels takes the selected position and finds the
 * first composite item whose outline contains it. It samples a reference elevation from the event
 * stream's current index and a compared one from that item's surface or layer. The names,
 * formatted values and signed difference come back as a three-row, two-column string table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Resources.L10N;
using Common = DorveTo.Core.Resources.L10N.Common;

internal sealed class CutFillReportProvider : IMeshBuilder
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IGraticuleStyle _graticuleStyle;
    private readonly IFlightController _flightController;
    private readonly ISelectionState _selectionState;
    private readonly IValueResolver _valueResolver;
    private readonly IFileDialogService _fileDialogService;
    private readonly IObservableList _observableList;
    private readonly IStartable _startable;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemResolver _itemResolver;
    private readonly IEntityVisitor _entityVisitor;
    private readonly IItemCollection3 _itemCollection;
    private readonly ICollectionQuery _collectionQuery;
    private readonly IDataProvider _dataProvider;
    private readonly IEventStreamProvider _eventStreamProvider;
    private readonly IPagedSource _pagedSource;
    private readonly IItemResolver2 _surfaceResolver;
    private readonly IViewportService _viewportService;
    /// <summary>
    /// The only mutable field. It holds the group last returned by BuildMesh and is read and
    /// replaced on every call.
    /// </summary>
    private ITreeNode _selectionGroup;

    public CutFillReportProvider(IUnitSettings2 unitSettings, IGraticuleStyle graticuleStyle,
        IFlightController flightController, ISelectionState selectionState, IValueResolver valueResolver,
        IFileDialogService fileDialogService, IObservableList observableList, IStartable startable,
        IStyleWriter styleWriter, IItemResolver itemResolver, IEntityVisitor entityVisitor,
        IItemCollection3 itemCollection, ICollectionQuery collectionQuery, IDataProvider dataProvider,
        IEventStreamProvider eventStreamProvider, IPagedSource pagedSource, IItemResolver2 surfaceResolver,
        IViewportService viewportService)
    {
        _unitSettings = unitSettings;
        _graticuleStyle = graticuleStyle;
        _flightController = flightController;
        _selectionState = selectionState;
        _valueResolver = valueResolver;
        _fileDialogService = fileDialogService;
        _observableList = observableList;
        _startable = startable;
        _styleWriter = styleWriter;
        _itemResolver = itemResolver;
        _entityVisitor = entityVisitor;
        _itemCollection = itemCollection;
        _collectionQuery = collectionQuery;
        _dataProvider = dataProvider;
        _eventStreamProvider = eventStreamProvider;
        _pagedSource = pagedSource;
        _surfaceResolver = surfaceResolver;
        _viewportService = viewportService;
    }

    /// <summary>
    /// Groups the items under the first of them that resolves to a project item. The group built
    /// last is handed back while it holds the same item and items, so the caller swaps highlighting
    /// only on a real change. Null when nothing resolves.
    /// </summary>
    ITreeNode IMeshBuilder.BuildMesh(HashSet<IFlagProvider2> items)
    {
        // FirstOrDefault keeps the first non-null resolution in the set's enumeration order.
        var selectedItem = items?.Select(_itemResolver.ResolveItem).FirstOrDefault(item => item != null);
        if (selectedItem == null)
        {
            // Clearing the cache makes the next non-empty selection always install a fresh group.
            return _selectionGroup = null;
        }

        // A new group is built on every call, holding every item whose resolution equals
        // selectedItem under ==, even when the cached one ends up returned.
        ITreeNode group = new ItemSelection(selectedItem, items.Where(item => _itemResolver.ResolveItem(item) == selectedItem));
        if (_selectionGroup == null || !_selectionGroup.ContainsNode(group))
        {
            _selectionGroup = group;
        }
        return _selectionGroup;
    }

    Task IMeshBuilder.RebuildAsync()
    {
        return _startable.Initialize();
    }

    string[,] IMeshBuilder.GetLabels()
    {
        // Without a selected position the method returns null at once.
        var cursorPosition = _selectionState.GetSelectedKfl();

        if (!cursorPosition.HasValue)
        {
            return null;
        }

        var point = GeometryHelper.ToPoint2D(cursorPosition.Value);

        // Items with neither a surface nor a layer index are skipped. The loop returns on the
        // first item containing the point, so later overlapping items are never examined.
        foreach (var item in _dataProvider.GetLabels(null).OfType<ICompositeItem>())
        {
            var isSurface = item.HasSurface();

            if (!isSurface && !item.GetLayerIndex().HasValue)
            {
                continue;
            }

            if (!GeometryExtensions5.ContainsPoint(item.GetOutline(), point))
            {
                continue;
            }

            // The reference always comes from the source at the event stream's current index. The
            // compared value comes from the item's surface when it has one, otherwise from its
            // layer's source.
            var referenceElevation = GetElevationFromSource(_eventStreamProvider.GetIndex(), point);
            var comparedElevation = isSurface
                ? GetElevationFromSurface(item.GetSurface(), point)
                : GetElevationFromSource(item.GetLayerIndex().Value, point);

            // One missing sample ends the search with null rather than moving on to further items.
            if (!referenceElevation.HasValue || !comparedElevation.HasValue)
            {
                return null;
            }

            // Compared minus reference. For example, 102.5 against 100 gives 2.5, labelled Fill.
            // 98 against 100 gives -2, labelled Cut and shown as 2 through Math.Abs. A zero
            // difference counts as Fill.
            var difference = comparedElevation.Value - referenceElevation.Value;
            var referenceText = _unitSettings.FormatLength(referenceElevation.Value);
            var comparedText = _unitSettings.FormatLength(comparedElevation.Value);
            var referenceName = _eventStreamProvider.GetNameAt(_eventStreamProvider.GetIndex());
            var comparedName = isSurface
                ? Common.StringResources.Surface
                : _eventStreamProvider.GetNameAt(item.GetLayerIndex().Value);
            var differenceName = difference < 0d
                ? Common.StringResources.Cut_VolumeContext
                : Common.StringResources.Fill_VolumeContext;
            var differenceText = _unitSettings.FormatLength(Math.Abs(difference));

            // Rows are reference, compared and difference. Each row holds the name with the same
            // resolved suffix, then the formatted length.
            return new string[,]
            {
                { referenceName + StringResolver.ResolveString(-1973304012), referenceText },
                { comparedName + StringResolver.ResolveString(-1973304012), comparedText },
                { differenceName + StringResolver.ResolveString(-1973304012), differenceText }
            };
        }

        // No item contained the point.
        return null;
    }

    private double? GetElevationFromSurface(Surface2 surface, Point2D point)
    {
        // A source is resolved per call and disposed after a single sample.
        using (var source = _surfaceResolver.Resolve(surface))
        {
            return source.ComputeValueOrNull(point);
        }
    }

    private double? GetElevationFromSource(int? index, Point2D point)
    {
        // The index, which may be null, and 100 go to GetItemAt as given. The source is disposed
        // after one sample.
        using (var source = _pagedSource.GetItemAt(index, 100))
        {
            return source.ComputeValueOrNull(point);
        }
    }
}
