/*
 * Builds height profiles along a selected path item for each shown index and draws them back into
 * the 3D scene as lines, with optional vertical marker lines and points and camera flights to a
 * section of the path. The constructor subscribes to selection, toggle, color, unit, count and
 * operation streams, and most of them end in PublishChange. PublishChange calls BuildChange to
 * gather one layer per selected index plus the main index, then redraws the lines, then emits the
 * change. Profiles are cached per item id and index in m_ProfileCache, and the handlers evict,
 * re-register or clear those entries. State shared across calls includes the current item, the
 * drawn lines and markers, and the fallback color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Observable;

using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed partial class ProfileOverlayPresenter : IDrawingCommands, IFeedStreams, IItemProvider
{
    private readonly IStatusMonitor m_StatusMonitor;

    private readonly IUnitSettings2 m_UnitSettings;

    private readonly IObjectSource m_ObjectSource;

    private readonly IFlightController m_FlightController;

    private readonly IDrawingFactory m_DrawingFactory;

    private readonly GraphicsLayer m_GraphicsLayer;

    private readonly DrawingLayer m_DrawingLayer;

    private readonly IViewportService m_ViewportService;

    private readonly IListSelection m_ListSelection;

    private readonly IObservableList m_ObservableList;

    private readonly IIndexSource m_IndexSource;

    private readonly IItemFactory m_ItemFactory;

    private readonly IStyleWriter m_StyleWriter;

    private readonly IIdConverter m_IdConverter;

    private readonly IItemCollection3 m_ItemCollection;

    private readonly IItemVisibility m_ItemVisibility;

    private readonly IDataProvider m_DataProvider;

    private readonly ICollectionQuery m_CollectionQuery;

    private readonly IToggleState m_ToggleState;

    private readonly IPagedSource m_PagedSource;

    private readonly IEventStreamProvider m_EventStreams;

    /// <summary>
    /// Only consecutive equal changes are dropped, as decided by ItemChange equality; a change
    /// equal to one emitted two steps earlier still goes out.
    /// </summary>
    private readonly IObservable<ItemChange> m_ItemChanges;

    /// <summary>
    /// Fed by m_BusySubject: BuildChange pushes true when it must compute a profile that is not
    /// cached and false when it is done, so subscribers see false first and then only real
    /// transitions.
    /// </summary>
    private readonly IObservable<bool> m_IsReadyChanges;

    /// <summary>
    /// Holds profiles keyed by item id and index. GetFrames and BuildChange fill it,
    /// OnCountsChanged removes entries, OnOperations registers paths, and OnUnitsReset calls Clear2
    /// on it.
    /// </summary>
    private readonly KeyedRegistry m_ProfileCache;

    private readonly ISubject<ItemChange> m_ItemChangeSubject = new Subject<ItemChange>();

    private readonly ISubject<bool> m_BusySubject = new Subject<bool>();

    /// <summary>
    /// Points drawn by ShowProfileMarker, one per shown index; ClearMarkers passes each to
    /// m_GraphicsLayer.Visit before emptying the list.
    /// </summary>
    private readonly List<IPlottedItem> m_Markers = new List<IPlottedItem>();

    /// <summary>
    /// One line per layer of the last published change, rebuilt from scratch on every
    /// UpdateProfileLines call.
    /// </summary>
    private readonly List<IActiveSelectionView> m_ProfileLines = new List<IActiveSelectionView>();

    /// <summary>
    /// Vertical line from the ground point upward at the marker location; null whenever no marker
    /// is shown.
    /// </summary>
    private IActiveSelectionView m_UpperLine;

    private IActiveSelectionView m_LowerLine;

    /// <summary>
    /// Used for any index without an entry in the color map. It starts black, and BuildChange
    /// replaces it when the map already uses it, so unmapped layers never share a color with a
    /// mapped one.
    /// </summary>
    private Color m_FallbackColor;

    /// <summary>
    /// Item whose profile is currently drawn; it is hidden through ApplyVisibility(false) while
    /// drawn and may be shown again on the next UpdateProfileLines.
    /// </summary>
    private IStyledLayer m_CurrentItem;

    public ProfileOverlayPresenter(
        IStatusMonitor statusMonitor,
        IUnitSettings2 unitSettings,
        IDrawingStateSource drawingStateSource,
        IMeasurementSystemSource measurementSystemSource,
        IObjectSource objectSource,
        IFlightController flightController,
        IDrawingFactory drawingFactory,
        GraphicsLayer graphicsLayer,
        DrawingLayer drawingLayer,
        IViewportService viewportService,
        IListSelection listSelection,
        IObservableList observableList,
        IIndexSource indexSource,
        IUnitObservables unitObservables,
        IItemFactory itemFactory,
        IStyleWriter styleWriter,
        IIdConverter idConverter,
        IItemCollection3 itemCollection,
        IItemVisibility itemVisibility,
        IDataProvider dataProvider,
        EventSourceHub eventSourceHub,
        ICollectionQuery collectionQuery,
        IToggleState toggleState,
        IPagedSource pagedSource,
        IEventStreamProvider eventStreams)
    {
        m_StatusMonitor = statusMonitor;
        m_UnitSettings = unitSettings;
        m_ObjectSource = objectSource;
        m_FlightController = flightController;
        m_DrawingFactory = drawingFactory;
        m_GraphicsLayer = graphicsLayer;
        m_DrawingLayer = drawingLayer;
        m_ViewportService = viewportService;
        m_ListSelection = listSelection;
        m_ObservableList = observableList;
        m_IndexSource = indexSource;
        m_ItemFactory = itemFactory;
        m_StyleWriter = styleWriter;
        m_IdConverter = idConverter;
        m_ItemCollection = itemCollection;
        m_ItemVisibility = itemVisibility;
        m_DataProvider = dataProvider;
        m_CollectionQuery = collectionQuery;
        m_ToggleState = toggleState;
        m_PagedSource = pagedSource;
        m_EventStreams = eventStreams;
        // Set before the subscriptions below, because a stream that emits on subscription runs
        // PublishChange at once, and BuildChange reads both the cache and the fallback color.
        m_ProfileCache = new KeyedRegistry();
        m_FallbackColor = Colors.Black;

        m_ItemChanges = m_ItemChangeSubject.DistinctUntilChanged();
        m_IsReadyChanges = m_BusySubject.DistinctUntilChanged().StartWith(false);

        // Name and detail changes, value and status changes all go through RefreshSelection;
        // selection, color map, unit and count changes republish directly; a reset only drops
        // local references.
        toggleState.ToggleStream().Subscribe(OnToggled);
        eventStreams.ValueChanges().Subscribe(OnValueChanged);
        eventStreams.NameChanges().Subscribe(cs => RefreshSelection());
        eventStreams.DetailChanges().Subscribe(cx => RefreshSelection());
        eventStreams.StatusChanges().Subscribe(OnStatusChanged);
        indexSource.ObserveSelectedIndex().Subscribe(OnSelectedIndexChanged);
        indexSource.ObserveSelectedIndices().Subscribe(OnSelectedIndicesChanged);
        indexSource.ObserveColorMap().Subscribe(OnColorMapChanged);
        measurementSystemSource.ObserveUnitSet().Subscribe(OnUnitSetChanged);
        pagedSource.ObserveCounts().Subscribe(OnCountsChanged);
        drawingStateSource.GetProjectItemOperations().Subscribe(OnOperations);
        unitObservables.ThirdUnitStream().Subscribe(OnUnitsReset);
        itemCollection.GetItemChanges().Subscribe(OnItemsChanged);
        eventSourceHub.ObserveReset().Subscribe(cy => ResetGraphics());
    }

    /// <summary>
    /// Returns null when no profile is drawn, for example while the toggle is off.
    /// </summary>
    IStyledLayer IItemProvider.GetCurrentItem()
    {
        return m_CurrentItem;
    }

    /// <summary>
    /// Passing false for activate only moves the selection and leaves the toggle as it is.
    /// </summary>
    void IItemProvider.SetItemEnabled(IStyledLayer item, bool activate)
    {
        var id = m_IdConverter.ToId(item);

        m_IndexSource.SetSelectedIndex(id);

        if (activate)
        {
            if (!m_ToggleState.IsToggled())
            {
                m_ToggleState.SetToggled(true);
            }
        }
    }

    /// <summary>
    /// On a cache miss the profile is computed and stored, so BuildChange and later calls for the
    /// same id and index reuse it until an eviction.
    /// </summary>
    ReadOnlyFrameList IItemProvider.GetFrames(IStyledLayer item, int index)
    {
        var id = m_IdConverter.ToId(item);
        var cached = m_ProfileCache.Lookup(id, index);

        ReadOnlyFrameList profile;

        if (cached == null)
        {
            profile = ComputeProfile(item, index);
            m_ProfileCache.Assign(id, index, profile);
        }
        else
        {
            profile = cached.GetPoints();
        }

        return profile;
    }

    IObservable<ItemChange> IFeedStreams.ItemChanges()
    {
        return m_ItemChanges;
    }

    IObservable<bool> IFeedStreams.IsReadyChanges()
    {
        return m_IsReadyChanges;
    }

    /// <summary>
    /// Inside DeferChanges the label creation is batched. All labels are then added to the
    /// collection in one AddItems call, and the first base item is selected. An empty source
    /// returns before touching the collection.
    /// </summary>
    Task IDrawingCommands.CreateItems()
    {
        var styledItems = m_DataProvider.GetStyledItems().ToList();

        if (!styledItems.Any())
        {
            return Task.CompletedTask;
        }

        var createdItems = new List<IStyledLayer>();

        using (m_ObservableList.DeferChanges())
        {
            foreach (var styledItem in styledItems)
            {
                var item = m_ItemFactory.CreateColorLabel(
                    styledItem.GetName(),
                    styledItem.GetOrder(),
                    m_ListSelection.GetSelectedCount(),
                    m_EventStreams.GetCount(),
                    true,
                    GeometryExtensions4.ToPath(styledItem.GetStyle()),
                    styledItem.GetColor(),
                    styledItem.IsActive(),
                    styledItem.GetColor(),
                    styledItem.GetAnnotationSize());

                createdItems.Add(item);

                // Each source item is unchecked as its label is created.
                m_StyleWriter.SetItemChecked(styledItem, false);
            }
        }

        m_ItemCollection.AddItems(createdItems.Select(created => (ITreeNode)new ItemSelection(created, null)).ToArray());

        if (createdItems.Any())
        {
            SelectFirst();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// From and to are zero here and unused, because the camera is not moved.
    /// </summary>
    Task IDrawingCommands.ShowMarker(double position)
    {
        ShowProfileMarker(position, 0d, 0d, false);

        return Task.CompletedTask;
    }

    Task IDrawingCommands.ShowMeasurement(double position, double from, double to)
    {
        ShowProfileMarker(position, from, to, true);

        return Task.CompletedTask;
    }

    Task IDrawingCommands.MoveSelection(double from, double to)
    {
        // Inputs are in display units; FlyToSection and LocateAlongPath work in core lengths.
        var fromInMeters = m_UnitSettings.LengthToCore(from);
        var toInMeters = m_UnitSettings.LengthToCore(to);

        // With no selection nothing moves and the task still completes.
        var item = GetSelectedItem();

        if (item != null)
        {
            FlyToSection(item, fromInMeters, toInMeters);
        }

        return Task.CompletedTask;
    }

    Task IDrawingCommands.ClearOverlay()
    {
        ClearMarkers();

        return Task.CompletedTask;
    }

    Task IDrawingCommands.SelectItem(int id)
    {
        // The tree node is added only when the new index resolves to an item through
        // GetSelectedItem.
        m_IndexSource.SetSelectedIndex(id);

        var item = GetSelectedItem();

        if (item != null)
        {
            m_ItemCollection.AddItems(new ITreeNode[] { new ItemSelection(item, null) });
        }

        return Task.CompletedTask;
    }

    Task IDrawingCommands.SelectFirstItem()
    {
        SelectFirst();

        return Task.CompletedTask;
    }

    /// <summary>
    /// DeferChanges batches both color writes into one list update.
    /// </summary>
    Task IDrawingCommands.SetItemColor(int index)
    {
        using (m_ObservableList.DeferChanges())
        {
            var mainIndex = m_EventStreams.GetIndex();

            // When nothing is selected yet and a different index is being colored, the main index
            // first gets the fallback color, so it keeps a fixed color once a second index is
            // shown.
            if (m_IndexSource.GetSelectedIndices().Count == 0)
            {
                if (index != mainIndex)
                {
                    m_IndexSource.SetColor(mainIndex, m_FallbackColor);
                }
            }

            // The new color differs from every mapped color and from the fallback.
            var color = NextDistinctColor();

            m_IndexSource.SetColor(index, color);
        }

        var entries = new List<IReportEntry>();

        // Starts a host session with a resolved title, an empty text and an empty entry list after
        // the color change.
        HostBridge.BeginSession(StringResolver.ResolveString(-1973154112), string.Empty, ApplicationInfo.Application, DateTime.UtcNow, entries, false);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Clearing the last non-main color also clears the main index color when the main index is the
    /// only one left selected, which undoes the extra entry made by SetItemColor.
    /// </summary>
    Task IDrawingCommands.RemoveItem(int index)
    {
        using (m_ObservableList.DeferChanges())
        {
            m_IndexSource.ClearColor(index);

            var mainIndex = m_EventStreams.GetIndex();

            if (m_IndexSource.GetSelectedIndices().Count == 1)
            {
                if (m_IndexSource.GetSelectedIndices()[0] == mainIndex)
                {
                    m_IndexSource.ClearColor(mainIndex);
                }
            }
        }

        return Task.CompletedTask;
    }

    Task IDrawingCommands.SetColor(int index, Color color)
    {
        m_IndexSource.SetColorForIndex(index, color);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Each profile point holds a distance along the path as X and a height as Y. It is placed at
    /// that distance on the path with Y as its third coordinate. Example: path (0,0)→(10,0) and
    /// profile point (4, 25) give (4, 0, 25).
    /// </summary>
    private static ItemList ProjectProfileOntoPath(ReadOnlyFrameList path, ReadOnlyFrameList profile)
    {
        var points = new List<Vector32>();

        foreach (Point2D profilePoint in profile)
        {
            var position = LocateAlongPath(path, profilePoint.X).Item2;

            points.Add(GeometryHelper.ToVector(position, profilePoint.Y));
        }

        return GeometryExtensions4.MakeValidRing(points);
    }

    /// <summary>
    /// Walks the edges and subtracts each edge length until the remainder fits, then moves that far
    /// along the edge bearing from its start. Example: edge lengths 3 and 4 with distance 5 give
    /// remainder 2 on the second edge. A remainder equal to an edge length stays on that edge.
    /// </summary>
    private static ValueTuple<PointPair2, Point2D> LocateAlongPath(ReadOnlyFrameList path, double distance)
    {
        // Negative distances are clamped to the path start.
        var remaining = Math.Max(0d, distance);
        var edges = GeometryExtensions4.GetEdges(path);

        foreach (var edge in edges)
        {
            if (edge.Length() < remaining)
            {
                remaining -= edge.Length();
            }
            else
            {
                return new ValueTuple<PointPair2, Point2D>(edge, edge.Start + VectorMath.Scale(edge.Bearing(), remaining));
            }
        }

        // A distance past the end returns the last edge and the last path point; a path without
        // edges makes Last throw.
        return new ValueTuple<PointPair2, Point2D>(edges.Last(), path[path.Count - 1]);
    }

    /// <summary>
    /// Converts the inputs to core lengths and resolves the selected item before taking the payload
    /// lock. Inside the lock it clears the old markers and draws new ones. With no selection the
    /// old markers are still cleared and nothing new is drawn.
    /// </summary>
    private void ShowProfileMarker(double position, double from, double to, bool moveCamera)
    {
        var positionInMeters = m_UnitSettings.LengthToCore(position);
        var fromInMeters = m_UnitSettings.LengthToCore(from);
        var toInMeters = m_UnitSettings.LengthToCore(to);

        var item = GetSelectedItem();

        lock (m_ObjectSource.GetPayload())
        {
            List<Tuple<Vector32, Color>> markerPoints = null;
            var location = Point2D.Invalid();

            if (item != null)
            {
                location = LocateAlongPath(item.GetLayerKind(), positionInMeters).Item2;
                markerPoints = GetMarkerPoints(location);

                if (moveCamera)
                {
                    FlyToSection(item, fromInMeters, toInMeters);
                }
            }

            ClearMarkers();

            if (markerPoints != null)
            {
                // Ground point at the location, sampled with a null index, used as the joint of
                // the two vertical lines.
                var groundPoint = m_PagedSource.GetPage(location, null);

                // Upper line goes from the ground point up to height 10000 in white; the lower one
                // goes from -10000 up to the ground in gray.
                var upperPath = new ItemList(new List<Vector32> { groundPoint, GeometryHelper.ToVector(location, 10000d) });
                m_UpperLine = m_DrawingFactory.CreateLine(upperPath, true, Colors.White, LineThickness.Fine, false);
                m_DrawingLayer.SetLocked(m_UpperLine, true);

                var lowerPath = new ItemList(new List<Vector32> { GeometryHelper.ToVector(location, -10000d), groundPoint });
                m_LowerLine = m_DrawingFactory.CreateLine(lowerPath, true, Colors.Gray, LineThickness.Fine, false);
                m_DrawingLayer.SetLocked(m_LowerLine, true);

                // One locked point per shown index, at that index's height under the location and
                // in its layer color.
                foreach (var markerPoint in markerPoints)
                {
                    var point = m_DrawingFactory.CreatePoint(markerPoint.Item1, true, markerPoint.Item2, (ColorValue)3, PointSymbolSize.Small, false);
                    m_DrawingLayer.SetLocked(point, true);
                    m_Markers.Add(point);
                }
            }
        }
    }

    private void FlyToSection(IStyledLayer item, double from, double to)
    {
        // Camera distance that fits half the section into half the field of view, with its Ordinate
        // in radians. Example: from 100 to 300 with a field of view of π/3 gives 100 / tan(π/6) ≈
        // 173.2.
        var distance = (to - from) / 2d / Math.Tan(m_FlightController.GetSelectedTarget().Ordinate / 2d);

        // The camera aims at the section midpoint; LocateAlongPath also returns the edge that
        // holds it, whose bearing sets the view direction.
        var location = LocateAlongPath(item.GetLayerKind(), (from + to) / 2d);
        var segment = location.Item1;
        var center = location.Item2;

        var target = m_PagedSource.GetPage(center, null);

        Vector32 cameraPosition;
        Quaternion orientation;

        if (m_ViewportService.GetViewportMode() == 0)
        {
            // The camera is offset to the right of the edge and upward, each by distance/√2, so
            // its straight distance from the target is the full distance. Example: 173.2 gives
            // about 122.5 along each axis.
            var offset = distance / Math.Sqrt(2d);
            var bearing = segment.Bearing();
            var shift = VectorMath.ToVector3D(VectorMath.Scale(bearing.Right, offset), offset);

            cameraPosition = target + shift;

            var direction = GeometryHelper.DirectionBetween(cameraPosition, target);
            orientation = m_FlightController.ToRotation(direction);
        }
        else
        {
            // In any other viewport mode the camera sits straight above the target at height
            // distance and is turned toward the left normal of the edge bearing.
            cameraPosition = new Vector32(target.X, target.Y, target.Z + distance);

            var bearing = segment.Bearing();
            orientation = m_FlightController.ToRotation(VectorExtensions2.ToUnitVector(VectorMath.ToVector3D(bearing.Left, 0d)));
        }

        // The orientation is queued before the waypoint.
        m_FlightController.AddItem(orientation);
        m_FlightController.AddWaypoint(cameraPosition);
    }

    /// <summary>
    /// Fields are set to null after Visit, so a second call has nothing left to pass on.
    /// </summary>
    private void ClearMarkers()
    {
        foreach (var marker in m_Markers)
        {
            m_GraphicsLayer.Visit(marker);
        }

        m_Markers.Clear();

        if (m_UpperLine != null)
        {
            m_GraphicsLayer.Visit(m_UpperLine);
            m_UpperLine = null;
        }

        if (m_LowerLine != null)
        {
            m_GraphicsLayer.Visit(m_LowerLine);
            m_LowerLine = null;
        }
    }

    private IStyledLayer GetSelectedItem()
    {
        var selectedIndex = m_IndexSource.GetSelectedIndex();

        if (selectedIndex.HasValue)
        {
            // The cast throws when the id maps to an object that is not an IStyledLayer.
            return (IStyledLayer)m_IdConverter.FromId(selectedIndex.Value);
        }

        return null;
    }

    /// <summary>
    /// The selected indices and the main index go into a hash set, so the main index yields one
    /// point even when it is also selected.
    /// </summary>
    private List<Tuple<Vector32, Color>> GetMarkerPoints(Point2D position)
    {
        var markerPoints = new List<Tuple<Vector32, Color>>();

        var indices = m_IndexSource.GetSelectedIndices().ToHashSet();
        indices.Add(m_EventStreams.GetIndex());

        var colorMap = m_IndexSource.GetColorMap();

        foreach (var index in indices)
        {
            var point = m_PagedSource.GetPage(position, index);
            // Indices missing from the color map use the current fallback color, which BuildChange
            // may have changed earlier.
            var color = colorMap.ContainsKey(index) ? colorMap[index] : m_FallbackColor;

            markerPoints.Add(new Tuple<Vector32, Color>(point, color));
        }

        return markerPoints;
    }

    /// <summary>
    /// Turning the toggle on selects an item only when the collection holds exactly one node and
    /// its item is an IStyledLayer; otherwise the selection is cleared. Turning it off keeps the
    /// selection, and BuildChange then returns null, so UpdateProfileLines removes all drawn lines.
    /// </summary>
    private void OnToggled(bool enabled)
    {
        if (enabled)
        {
            var items = m_ItemCollection.GetItems();
            var item = items.Count == 1 ? items.First().SelectedItem as IStyledLayer : null;

            if (item != null)
            {
                m_IndexSource.SetSelectedIndex(m_IdConverter.ToId(item));
            }
            else
            {
                m_IndexSource.SetSelectedIndex(null);
            }
        }

        PublishChange(true);
    }

    private void RefreshSelection()
    {
        var item = GetSelectedItem();

        if (item != null)
        {
            // The selection is dropped when the item's GetHeight matches neither the main index
            // nor GetCount.
            if (item.GetHeight() != m_EventStreams.GetIndex() && item.GetHeight() != m_EventStreams.GetCount())
            {
                m_IndexSource.SetSelectedIndex(null);
            }
        }

        PublishChange(false);
    }

    private void OnCountsChanged(IReadOnlyList<Tuple<Rectangle2, int>> counts)
    {
        foreach (var entry in counts)
        {
            // An entry whose int equals GetCount maps to a null key before eviction; any other
            // value evicts by that index inside the rectangle.
            var index = entry.Item2 == m_EventStreams.GetCount() ? default(int?) : entry.Item2;

            m_ProfileCache.RemoveMatching(index, entry.Item1);
        }

        PublishChange(false);
    }

    /// <summary>
    /// Only notifications with exactly one node are followed. Items that are not IStyledLayer or
    /// are hidden are ignored.
    /// </summary>
    private void OnItemsChanged(IReadOnlyList<ITreeNode> nodes)
    {
        if (nodes != null && nodes.Count() == 1)
        {
            var item = nodes.First().SelectedItem as IStyledLayer;

            if (item == null || !item.IsVisible)
            {
                return;
            }

            var id = m_IdConverter.ToId(item);

            // The selection follows the collection only while toggled on, and it is set only when
            // it differs, so no extra selected-index event is raised.
            if (m_ToggleState.IsToggled() && m_IndexSource.GetSelectedIndex() != id)
            {
                m_IndexSource.SetSelectedIndex(id);
            }
        }
    }

    /// <summary>
    /// Operations whose context is not an IStyledLayer are skipped. Type 0 and ProfileLine property
    /// changes mark the item's path for re-registration. Hiding the selected item, or an ActiveItem
    /// operation with the selected index, clears the selection.
    /// </summary>
    private void OnOperations(IReadOnlyList<IProjectItemOperation> operations)
    {
        var changedItems = new Dictionary<int, IStyledLayer>();
        var affected = false;

        foreach (var operation in operations)
        {
            var item = operation.GetItemContext() as IStyledLayer;

            if (item == null)
            {
                continue;
            }

            affected = true;

            if (operation.GetOperationType() == 0)
            {
                // A later operation in the same batch with the same index replaces the earlier one.
                changedItems[operation.GetIndex()] = item;
                continue;
            }

            var property = operation as IPropertyDescriptor;

            if (property != null)
            {
                if (property.GetPropertyType() == PropertyType.ProfileLine)
                {
                    changedItems[property.GetIndex()] = item;
                }
                else if (property.GetPropertyType() == PropertyType.IsVisible)
                {
                    // Selection is cleared only when the operation's index is the selected one and
                    // its item is now hidden; showing an item leaves the selection alone.
                    if (property.GetIndex() == m_IndexSource.GetSelectedIndex() && !((IStyledLayer)property.GetItemContext()).IsVisible)
                    {
                        m_IndexSource.SetSelectedIndex(null);
                    }
                }
            }
            else
            {
                var activeItem = operation as ActiveItem;

                if (activeItem != null && activeItem.GetIndex() == m_IndexSource.GetSelectedIndex())
                {
                    m_IndexSource.SetSelectedIndex(null);
                }
            }
        }

        // Registration runs after the loop, so each index is registered once with the last item
        // the batch gave it.
        foreach (var changedItem in changedItems)
        {
            m_ProfileCache.Register(changedItem.Key, changedItem.Value.GetLayerKind());
        }

        // A batch with no styled item context publishes nothing.
        if (affected)
        {
            PublishChange(false);
        }
    }

    /// <summary>
    /// Lines are redrawn before the change is emitted, so subscribers see the scene already
    /// updated.
    /// </summary>
    private void PublishChange(bool selectionChanged)
    {
        var change = BuildChange(selectionChanged);

        UpdateProfileLines(change);

        m_ItemChangeSubject.OnNext(change);
    }

    private void UpdateProfileLines(ItemChange change)
    {
        // The previous item is shown again only if it is read-only and still visible; other items
        // keep whatever visibility they have.
        if (m_CurrentItem != null && m_CurrentItem.IsReadOnly() && m_CurrentItem.IsVisible)
        {
            m_ItemVisibility.ApplyVisibility(m_CurrentItem, true);
        }

        m_CurrentItem = null;

        foreach (var profileLine in m_ProfileLines)
        {
            m_GraphicsLayer.Visit(profileLine);
        }

        m_ProfileLines.Clear();

        // A null change means the toggle is off, and a change without an item id means nothing is
        // selected; both leave no lines drawn and no current item.
        if (change == null || !change.VisualizedProfileItemId.HasValue)
        {
            return;
        }

        m_CurrentItem = (IStyledLayer)m_IdConverter.FromId(change.VisualizedProfileItemId.Value);
        m_ItemVisibility.ApplyVisibility(m_CurrentItem, false);

        var mainIndex = m_EventStreams.GetIndex();

        Func<double, double> lengthConverter = null;

        // Profiles are converted only when both unit sets have values and their length units
        // differ; otherwise they are drawn as emitted.
        if (m_UnitSettings.GetUnitSet().HasValue && m_UnitSettings.GetUnitSet2().HasValue)
        {
            if (m_UnitSettings.GetUnitSet2().Value.LengthUnit != m_UnitSettings.GetUnitSet().Value.LengthUnit)
            {
                lengthConverter = ConvertLength;
            }
        }

        foreach (var layer in change.GetLayers())
        {
            var source = layer.GetSource();

            if (lengthConverter != null)
            {
                // Both coordinates are converted, so distance along the path and height scale
                // alike.
                source = GeometryExtensions4.MakeValidPath(source.Select(p => new Point2D(lengthConverter(p.X), lengthConverter(p.Y))));
            }

            var profileLine = ProjectProfileOntoPath(m_CurrentItem.GetLayerKind(), source);
            // The main index is drawn with a normal line and every other index with a fine one.
            var thickness = layer.GetLayerId() == mainIndex ? LineThickness.Normal : LineThickness.Fine;

            var line = m_DrawingFactory.CreateLine(profileLine, true, layer.Color, thickness, false);
            m_DrawingLayer.SetLocked(line, true);
            m_ProfileLines.Add(line);
        }
    }

    /// <summary>
    /// Returns null while the toggle is off. Otherwise it builds one layer per selected index plus
    /// the main index, computing and caching missing profiles, converting their units and picking
    /// colors. It sorts the layers by name and tags the result with the current length unit.
    /// </summary>
    private ItemChange BuildChange(bool selectionChanged)
    {
        if (!m_ToggleState.IsToggled())
        {
            return null;
        }

        var item = GetSelectedItem();
        var visibleLabels = GetVisibleTextLabels();
        var availableEntries = GetAvailableEntries();

        int? itemId = null;
        var layers = new List<LayerDescriptor>();

        if (item != null)
        {
            var id = m_IdConverter.ToId(item);
            itemId = id;

            var indices = m_IndexSource.GetSelectedIndices().ToHashSet();
            indices.Add(m_EventStreams.GetIndex());

            var colorMap = m_IndexSource.GetColorMap();

            var busy = false;
            IDisposable busyScope = null;

            foreach (var index in indices)
            {
                var isMain = index == m_EventStreams.GetIndex();
                var name = m_EventStreams.GetNameAt(index);
                var cached = m_ProfileCache.Lookup(id, index);

                ReadOnlyFrameList profile;

                if (cached == null)
                {
                    // Busy is signaled and the status scope started once per call, on the first
                    // cache miss; a call that hits the cache for every index emits nothing on the
                    // busy stream.
                    if (!busy)
                    {
                        busy = true;

                        if (busyScope == null)
                        {
                            busyScope = m_StatusMonitor.Start();
                        }

                        m_BusySubject.OnNext(true);
                    }

                    profile = ComputeProfile(item, index);
                    m_ProfileCache.Assign(id, index, profile);
                }
                else
                {
                    profile = cached.GetPoints();
                }

                var unitSet = m_UnitSettings.GetUnitSet();

                // Profiles are stored in core lengths and are converted through LengthToDisplay
                // only when the current unit set has a length unit other than the default set's.
                if (unitSet.HasValue && unitSet.Value.LengthUnit != m_UnitSettings.GetUnitSetOrDefault().LengthUnit)
                {
                    profile = GeometryExtensions4.MakeValidPath(profile.Select(ToMillimeterPoint));
                }

                Color color;

                if (colorMap.ContainsKey(index))
                {
                    color = colorMap[index];
                }
                else
                {
                    // If the map already uses the fallback color, a new distinct color replaces
                    // it. That color is then reused for every further unmapped index in this and
                    // later calls. Example: map {red, black} with fallback black yields one new
                    // color shared by all unmapped layers.
                    var usedColors = new HashSet<Color>(colorMap.Values);

                    if (usedColors.Contains(m_FallbackColor))
                    {
                        m_FallbackColor = NextDistinctColor();
                    }

                    color = m_FallbackColor;
                }

                layers.Add(new LayerDescriptor(index, name, color, profile, !isMain, false));
            }

            // The false signal and the disposal of the status scope happen once after the loop,
            // matching the single start above.
            if (busy)
            {
                m_BusySubject.OnNext(false);

                if (busyScope != null)
                {
                    busyScope.Dispose();
                }
            }
        }

        // Sorted ordinally without regard to case, so "b" and "B" compare equal and keep no
        // defined order between them.
        layers.Sort(CompareByName);

        var currentUnitSet = m_UnitSettings.GetUnitSet();
        var lengthUnit = currentUnitSet.HasValue ? currentUnitSet.Value.LengthUnit : default(LengthUnit?);

        return new ItemChange(itemId, selectionChanged, visibleLabels, availableEntries, layers, lengthUnit);
    }

    /// <summary>
    /// Lifts each path vertex to the surface sampled for the index and densifies the result at 0.01
    /// m, expressed in the base length unit, with heights sampled the same way. Each point then
    /// gets its running horizontal distance as X and its height as Y. Example: (0,0,5) then (3,4,7)
    /// gives (0,5) and (5,7).
    /// </summary>
    private ReadOnlyFrameList ComputeProfile(IStyledLayer item, int index)
    {
        var baseUnitSet = m_UnitSettings.GetUnitSetOrDefault();
        var spacing = MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, baseUnitSet.LengthUnit, 0.01);

        var path = Interpolator.Densify(
            GeometryExtensions4.MakeValidRing(item.GetLayerKind().Select(p => m_PagedSource.GetPage(p, index))),
            spacing,
            (x, y) => m_PagedSource.GetPage(new Point2D(x, y), index).Z);

        var profile = new List<Point2D>();
        profile.Add(new Point2D(0d, path[0].Z));

        var distance = 0d;

        for (var i = 1; i < path.Count; i++)
        {
            var previous = GeometryHelper.ToPoint2D(path[i - 1]);
            var current = path[i];

            // The distance is measured in 2D, so slope does not lengthen the profile's X axis.
            distance += GeometryHelper.Distance(previous, GeometryHelper.ToPoint2D(current));
            profile.Add(new Point2D(distance, current.Z));
        }

        return GeometryExtensions4.MakeValidPath(profile);
    }

    /// <summary>
    /// The names of the visible profile lines of the current group.
    /// </summary>
    private IReadOnlyCollection<string> GetVisibleTextLabels()
    {
        return m_CollectionQuery.GetItemsOrDefault<IStyledLayer>(null).Where(item => item.IsVisible).Select(item => item.GetName()).ToList();
    }

    /// <summary>
    /// Lists the indices from GetItemSet that are not already shown, meaning neither selected nor
    /// the main index, sorted by name without regard to case.
    /// </summary>
    private List<KeyValuePair<int, string>> GetAvailableEntries()
    {
        var selectedIndices = m_IndexSource.GetSelectedIndices().ToHashSet();
        selectedIndices.Add(m_EventStreams.GetIndex());

        var entries = new List<KeyValuePair<int, string>>();

        foreach (var index in m_EventStreams.GetItemSet())
        {
            if (!selectedIndices.Contains(index))
            {
                var name = m_EventStreams.GetNameAt(index);
                entries.Add(new KeyValuePair<int, string>(index, name));
            }
        }

        entries.Sort(CompareValuesIgnoreCase);

        return entries;
    }

    /// <summary>
    /// The toggle is turned on before the selection is set; with no IStyledLayer base items neither
    /// happens.
    /// </summary>
    private void SelectFirst()
    {
        var items = m_ItemCollection.GetBaseItems().OfType<IStyledLayer>().ToList();

        if (items.Any())
        {
            m_ToggleState.SetToggled(true);

            var id = m_IdConverter.ToId(items.First());
            m_IndexSource.SetSelectedIndex(id);
        }
    }

    /// <summary>
    /// The fallback color is counted as used, so the result differs from it as well as from every
    /// mapped color.
    /// </summary>
    private Color NextDistinctColor()
    {
        var colors = m_IndexSource.GetColorMap().Values.ToList();
        colors.Add(m_FallbackColor);

        return ColorFacade.GetDistinctiveColor(colors, true);
    }

    /// <summary>
    /// Only drops the local references, without passing them to Visit, so later ClearMarkers and
    /// UpdateProfileLines calls have nothing old to visit.
    /// </summary>
    private void ResetGraphics()
    {
        m_ProfileLines.Clear();
        m_Markers.Clear();
        m_LowerLine = null;
        m_UpperLine = null;
    }

    private void OnValueChanged(int value)
    {
        RefreshSelection();
    }

    private void OnStatusChanged(Tuple<int, string> status)
    {
        RefreshSelection();
    }

    private void OnSelectedIndexChanged(int? selectedIndex)
    {
        PublishChange(true);
    }

    private void OnSelectedIndicesChanged(IReadOnlyList<int> selectedIndices)
    {
        PublishChange(false);
    }

    private void OnColorMapChanged(IReadOnlyDictionary<int, Color> colorMap)
    {
        PublishChange(false);
    }

    private void OnUnitSetChanged(UnitSet? unitSet)
    {
        PublishChange(false);
    }

    /// <summary>
    /// Calls Clear2 on the cache and publishes nothing; the next BuildChange or GetFrames call
    /// computes again for any entry it no longer finds.
    /// </summary>
    private void OnUnitsReset(ObservableBoolean value)
    {
        m_ProfileCache.Clear2();
    }

    /// <summary>
    /// Converts from the length unit of GetUnitSet to that of GetUnitSet2. Both must have values,
    /// which UpdateProfileLines checks before choosing this converter.
    /// </summary>
    private double ConvertLength(double length)
    {
        var sourceUnit = m_UnitSettings.GetUnitSet().Value.LengthUnit;
        var targetUnit = m_UnitSettings.GetUnitSet2().Value.LengthUnit;

        return MeasurementSystemHelper.ConvertTo(sourceUnit, targetUnit, length);
    }

    /// <summary>
    /// Both coordinates go through LengthToDisplay; BuildChange uses this when the current unit set
    /// differs from the default.
    /// </summary>
    private Point2D ToMillimeterPoint(Point2D point)
    {
        return new Point2D(m_UnitSettings.LengthToDisplay(point.X), m_UnitSettings.LengthToDisplay(point.Y));
    }

    internal static int CompareByName(LayerDescriptor first, LayerDescriptor second)
    {
        return string.Compare(first.Name, second.Name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Orders entries by value with VersionStringComparer instead of plain string comparison.
    /// </summary>
    internal static int CompareValuesCulture(KeyValuePair<int, string> first, KeyValuePair<int, string> second)
    {
        return VersionStringComparer.GetInstance().Compare(first.Value, second.Value);
    }

    internal static int CompareValuesIgnoreCase(KeyValuePair<int, string> first, KeyValuePair<int, string> second)
    {
        return string.Compare(first.Value, second.Value, StringComparison.OrdinalIgnoreCase);
    }
}
