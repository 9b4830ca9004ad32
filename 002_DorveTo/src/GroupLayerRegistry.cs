/*
 * Stores drawn shapes by integer group id and then by a fixed set of type keys, with a pinned
 * group (-1) that IsShown treats as visible next to whichever group is current. SwitchGroup,
 * CreateGroup, RemoveGroup and RenameGroup each change state, publish one or more subject events,
 * flush, and return a closure that undoes the change. That closure in turn returns the closure
 * that redoes it, and callers record it with the undo manager. shapeOwners maps drawn items back
 * to the shape that owns them. It is shared with the registrar and remove visitors, and the
 * map-layer methods keep it in step as they replace drawn items. Start must run before shapes are
 * added or looked up, because it creates the pinned group's entry, which the pinned lookups index
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.Resources.L10N.Biz;

/// <summary>
/// Keeps the shapes of the drawing per group and switches the shown group with undo support.
/// </summary>
internal sealed class GroupLayerRegistry : IEventStreamProvider, IIndexedSource, IUnitConverter, IChangeApplier, IMapLayerUpdater, ICollectionQuery, IItemResolver, IStartable2, IAttachable, IItemAcceptor, IItemListProvider
{
    /// <summary>No group is shown.</summary>
    private const int NoGroup = -2;

    /// <summary>The pinned group, which is always shown.</summary>
    private const int PinnedGroup = -1;

    private readonly FeatureLookup featureLookup;
    private readonly IDrawingFactory drawingFactory;
    private readonly EdgeColorizer edgeColorizer;
    private readonly IObjectSource objectSource;
    private readonly GraphicsLayer graphicsLayer;
    private readonly DrawingLayer drawingLayer;
    private readonly IFlushable flushable;
    private readonly IUndoManager undoManager;
    /// <summary>
    /// Visits a shape when it becomes shown, from SwitchGroup and Attach. It is built over the same
    /// shapeOwners dictionary, so items it records become visible to ResolveItem.
    /// </summary>
    private readonly ElementRegistrar registrar;
    /// <summary>
    /// Visits a shape when it stops being shown, from SwitchGroup and the item acceptor, working on
    /// the shared shapeOwners as well.
    /// </summary>
    private readonly RemoveShapeVisitor removeVisitor;
    /// <summary>
    /// These observables are the subjects below, exposed only as IObservable so that callers can
    /// subscribe but not publish.
    /// </summary>
    private readonly IObservable<int> currentGroupChanges;
    private readonly IObservable<Tuple<int, string>> groupAddedChanges;
    private readonly IObservable<Tuple<int, string>> groupRemovedChanges;
    private readonly IObservable<int> groupRemovingChanges;
    private readonly IObservable<(int, int)> groupSwitchedChanges;
    private readonly IObservable<Tuple<int, string, string>> groupRenamedChanges;
    private readonly IObservable<ObservableBoolean> stateChanges;
    /// <summary>
    /// Id that Add hands out next. It is only incremented, and reset to 0 by Start, so ids of
    /// removed or undone groups are not handed out again until Start runs.
    /// </summary>
    private int nextGroupId;
    /// <summary>
    /// NoGroup until the first SetIndex. The undo of a first switch sets it back to NoGroup.
    /// </summary>
    private int currentGroupId;
    /// <summary>
    /// Holds only groups created through CreateGroup, so the pinned group has no entry here and
    /// GetNameAt takes its name from resources.
    /// </summary>
    private readonly Dictionary<int, string> groupNames = new Dictionary<int, string>();
    /// <summary>
    /// Outer key is the group id, inner key is a shape's GetValueType(). The inner keys are fixed
    /// by CreateTypeMap, so indexing with any other type throws KeyNotFoundException.
    /// </summary>
    private readonly IDictionary<int, IDictionary<Type, HashSet<IPropertyProvider>>> shapesByGroup = new Dictionary<int, IDictionary<Type, HashSet<IPropertyProvider>>>();
    /// <summary>
    /// Maps a drawn item to the shape that owns it. Dictionary.Add throws ArgumentException when an
    /// item already has an owner.
    /// </summary>
    private readonly IDictionary<IFlagProvider2, IPropertyProvider> shapeOwners = new Dictionary<IFlagProvider2, IPropertyProvider>();
    private readonly ISubject<int> currentGroupSubject = new Subject<int>();
    private readonly ISubject<Tuple<int, string>> groupAddedSubject = new Subject<Tuple<int, string>>();
    private readonly ISubject<Tuple<int, string>> groupRemovedSubject = new Subject<Tuple<int, string>>();
    private readonly ISubject<int> groupRemovingSubject = new Subject<int>();
    private readonly ISubject<(int, int)> groupSwitchedSubject = new Subject<(int, int)>();
    private readonly ISubject<Tuple<int, string, string>> groupRenamedSubject = new Subject<Tuple<int, string, string>>();
    private readonly ISubject<ObservableBoolean> stateSubject = new Subject<ObservableBoolean>();

    public GroupLayerRegistry(
        FeatureLookup featureLookup,
        IDrawingFactory drawingFactory,
        EdgeColorizer edgeColorizer,
        IObjectSource objectSource,
        GraphicsLayer graphicsLayer,
        DrawingLayer drawingLayer,
        IMaterialPalette materialPalette,
        IFlushable flushable,
        ITextFormatter textFormatter,
        IOrderResolver orderResolver,
        FeatureLookup registrarLookup,
        IUndoManager undoManager)
    {
        this.featureLookup = featureLookup;
        this.drawingFactory = drawingFactory;
        this.edgeColorizer = edgeColorizer;
        this.objectSource = objectSource;
        this.graphicsLayer = graphicsLayer;
        this.drawingLayer = drawingLayer;
        this.flushable = flushable;
        this.undoManager = undoManager;
        currentGroupChanges = currentGroupSubject;
        groupAddedChanges = groupAddedSubject;
        groupRemovedChanges = groupRemovedSubject;
        groupRenamedChanges = groupRenamedSubject;
        stateChanges = stateSubject;
        groupRemovingChanges = groupRemovingSubject;
        groupSwitchedChanges = groupSwitchedSubject;
        // The registrar and removeVisitor receive this instance's shapeOwners, not a copy, so all
        // three views of ownership stay the same.
        registrar = new ElementRegistrar(this.undoManager, drawingFactory, materialPalette, orderResolver, textFormatter, registrarLookup, shapeOwners);
        removeVisitor = new RemoveShapeVisitor(this.undoManager, graphicsLayer, shapeOwners);
        // Nothing is shown and no pinned entry exists yet; Start creates that entry.
        currentGroupId = NoGroup;
    }

    /// <summary>
    /// Returns the stream of the new current id, published after each switch including undo and
    /// redo.
    /// </summary>
    IObservable<int> IEventStreamProvider.ValueChanges()
    {
        return currentGroupChanges;
    }

    /// <summary>
    /// Publishes (id, name) for every CreateGroup, including the one run when a removal is undone.
    /// </summary>
    IObservable<Tuple<int, string>> IEventStreamProvider.NameChanges()
    {
        return groupAddedChanges;
    }

    /// <summary>
    /// Publishes (id, name) after a group has been removed, including by undoing an Add.
    /// </summary>
    IObservable<Tuple<int, string>> IEventStreamProvider.StatusChanges()
    {
        return groupRemovedChanges;
    }

    /// <summary>
    /// Publishes (id, old name, new name) on every rename and on its undo.
    /// </summary>
    IObservable<Tuple<int, string, string>> IEventStreamProvider.DetailChanges()
    {
        return groupRenamedChanges;
    }

    /// <summary>
    /// Publishes once each time Start resets the registry.
    /// </summary>
    IObservable<ObservableBoolean> IEventStreamProvider.BooChanges()
    {
        return stateChanges;
    }

    int IEventStreamProvider.GetCount()
    {
        return -1;
    }

    int IEventStreamProvider.GetIndex()
    {
        return currentGroupId;
    }

    /// <summary>
    /// Publishes a group id inside RemoveAt's change scope before RemoveGroup runs, while the group
    /// still exists.
    /// </summary>
    IObservable<int> IIndexedSource.IndexChanges()
    {
        return groupRemovingChanges;
    }

    /// <summary>
    /// Publishes (previous id, new id) on each switch, before the current-id stream fires.
    /// </summary>
    IObservable<(int, int)> IIndexedSource.RangeChanges()
    {
        return groupSwitchedChanges;
    }

    int IIndexedSource.GetCurrentIndex()
    {
        return currentGroupId;
    }

    int IIndexedSource.GetCount()
    {
        return -1;
    }

    IList<int> IIndexedSource.GetItems()
    {
        // Keys of shapesByGroup include -1 after Start, unlike GetItemSet, which reads groupNames
        // and filters the pinned id out.
        return shapesByGroup.Keys.ToList();
    }

    IReadOnlyCollection<int> IEventStreamProvider.GetItemSet()
    {
        return groupNames.Keys.Where(groupId => groupId != PinnedGroup).ToList();
    }

    /// <summary>
    /// Selecting the current id does nothing. An unknown id throws KeyNotFoundException at the
    /// shapesByGroup lookup, before any state changes.
    /// </summary>
    void IEventStreamProvider.SetIndex(int groupId)
    {
        if (groupId != currentGroupId)
        {
            IEnumerable<IPropertyProvider> previousShapes;
            // With no group shown there is nothing to hide. Pinned shapes belong to neither
            // sequence, so they stay registered across the switch.
            if (currentGroupId != NoGroup)
            {
                // SelectMany is deferred, and the undo closure keeps these sequences. Undo and
                // redo therefore enumerate the sets as they are at that moment, not as they were
                // at the first switch.
                previousShapes = shapesByGroup[currentGroupId].SelectMany(entry => entry.Value);
            }
            else
            {
                previousShapes = new List<IPropertyProvider>();
            }

            IEnumerable<IPropertyProvider> nextShapes = shapesByGroup[groupId].SelectMany(entry => entry.Value);
            // The switch and its recording happen inside one change scope, so the undo manager can
            // treat them as a single change.
            using (undoManager.BeginChange())
            {
                Func<Func<object>> undo = SwitchGroup(groupId, nextShapes, previousShapes);
                undoManager.Record(undo);
            }
        }
    }

    IList<int> IEventStreamProvider.GetItems()
    {
        return shapesByGroup.Keys.ToList();
    }

    string IEventStreamProvider.GetNameAt(int groupId)
    {
        // The pinned group has no groupNames entry, so its name comes from resources. Any other id
        // missing from groupNames throws KeyNotFoundException.
        if (groupId == PinnedGroup)
        {
            return GroupLayerResources.PinnedStateName;
        }

        return groupNames[groupId];
    }

    /// <summary>
    /// Uses an exact, case-sensitive comparison and returns the first match in dictionary order, or
    /// null. Add and SetNameAt keep names distinct ignoring case, so their names give at most one
    /// match.
    /// </summary>
    int? IEventStreamProvider.FindValue(string name)
    {
        foreach (KeyValuePair<int, string> entry in groupNames)
        {
            if (entry.Value == name)
            {
                return entry.Key;
            }
        }

        return null;
    }

    bool IEventStreamProvider.HasName(string name)
    {
        return groupNames.ContainsValue(name);
    }

    bool IEventStreamProvider.HasIndex(int groupId)
    {
        return groupNames.ContainsKey(groupId);
    }

    int IEventStreamProvider.Add(string name)
    {
        // The id is taken before anything can fail, and undo does not give it back. For example,
        // Add("A") returns 0; after undo, Add("A") returns 1.
        int groupId = nextGroupId;
        nextGroupId++;
        // Passing null compares against every existing name.
        string uniqueName = MakeUniqueName(name, null);
        Func<Func<object>> undo = CreateGroup(groupId, uniqueName);
        undoManager.Record(undo);
        return groupId;
    }

    void IEventStreamProvider.SetNameAt(int groupId, string name)
    {
        // The group's own name is excluded, so renaming a group to its current name, or to a case
        // variant of it, keeps the name as given.
        string uniqueName = MakeUniqueName(name, groupId);
        Func<Func<object>> undo = RenameGroup(groupId, uniqueName);
        undoManager.Record(undo);
    }

    void IEventStreamProvider.RemoveAt(int groupId)
    {
        // The removing event is published before the removal inside the same scope. RemoveGroup
        // then throws InvalidOperationException if the group still holds any shape, after that
        // event has gone out.
        using (undoManager.BeginChange())
        {
            groupRemovingSubject.OnNext(groupId);
            Func<Func<object>> undo = RemoveGroup(groupId, groupNames[groupId]);
            undoManager.Record(undo);
        }
    }

    /// <summary>
    /// Each group gets a fresh map with one empty set per type key. A shape whose GetValueType() is
    /// not one of these keys cannot be attached.
    /// </summary>
    private static IDictionary<Type, HashSet<IPropertyProvider>> CreateTypeMap()
    {
        return new Dictionary<Type, HashSet<IPropertyProvider>>
        {
            { typeof(IScalableItem), new HashSet<IPropertyProvider>() },
            { typeof(IColorLayer), new HashSet<IPropertyProvider>() },
            { typeof(PointElement), new HashSet<IPropertyProvider>() },
            { typeof(IStyledItem), new HashSet<IPropertyProvider>() },
            { typeof(IStrokeStyleProvider), new HashSet<IPropertyProvider>() },
            { typeof(IMarkerStyle), new HashSet<IPropertyProvider>() },
            { typeof(ITerrainSource), new HashSet<IPropertyProvider>() },
            { typeof(IDocumentModel2), new HashSet<IPropertyProvider>() },
            { typeof(AccountEvent), new HashSet<IPropertyProvider>() },
            { typeof(PositionItem), new HashSet<IPropertyProvider>() },
            { typeof(ICompositeItem), new HashSet<IPropertyProvider>() },
            { typeof(IPointSymbol), new HashSet<IPropertyProvider>() },
            { typeof(IStyledLayer), new HashSet<IPropertyProvider>() },
            { typeof(AreaResult), new HashSet<IPropertyProvider>() },
            { typeof(IScopedItem), new HashSet<IPropertyProvider>() }
        };
    }

    private Func<Func<object>> SwitchGroup(int groupId, IEnumerable<IPropertyProvider> shownShapes, IEnumerable<IPropertyProvider> hiddenShapes)
    {
        // The previous id is captured before the overwrite so that the returned closure can switch
        // back to it.
        int previousGroupId = currentGroupId;
        currentGroupId = groupId;
        // Shapes are hidden before the new ones are shown, then the (previous, new) event and the
        // current-id event fire, and finally the flush.
        foreach (IPropertyProvider shape in hiddenShapes)
        {
            shape.Accept(removeVisitor);
        }

        foreach (IPropertyProvider shape in shownShapes)
        {
            shape.Accept(registrar);
        }

        groupSwitchedSubject.OnNext((previousGroupId, groupId));
        currentGroupSubject.OnNext(currentGroupId);
        flushable.Flush();
        // Swaps the roles of the two sequences. Undoing a switch from 0 to 2 runs SwitchGroup(0,
        // shapes of 0, shapes of 2), which itself returns the closure back to 2. If the previous
        // id was NoGroup, undo returns to NoGroup, showing nothing and hiding the group's shapes.
        return () => SwitchGroup(previousGroupId, hiddenShapes, shownShapes);
    }

    private Func<Func<object>> CreateGroup(int groupId, string name)
    {
        // Dictionary.Add throws ArgumentException if the id already exists, before any event is
        // published.
        groupNames.Add(groupId, name);
        shapesByGroup.Add(groupId, CreateTypeMap());
        groupAddedSubject.OnNext(new Tuple<int, string>(groupId, name));
        flushable.Flush();
        // The inverse removes the same id and name, and its own inverse recreates them, so undo
        // and redo of an Add alternate.
        return () => RemoveGroup(groupId, name);
    }

    private Func<Func<object>> RemoveGroup(int groupId, string name)
    {
        // The check comes before any mutation, so a throw leaves the group, its name and its
        // shapes untouched.
        if (HasShapes(groupId))
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973093277));
        }

        groupNames.Remove(groupId);
        shapesByGroup.Remove(groupId);
        groupRemovedSubject.OnNext(new Tuple<int, string>(groupId, name));
        flushable.Flush();
        // Removal requires an empty group, so recreating it with a fresh empty type map loses
        // nothing.
        return () => CreateGroup(groupId, name);
    }

    private Func<Func<object>> RenameGroup(int groupId, string name)
    {
        // The old name is captured so that the inverse can restore it. An unknown id throws
        // KeyNotFoundException here.
        string oldName = groupNames[groupId];
        groupNames[groupId] = name;
        groupRenamedSubject.OnNext(new Tuple<int, string, string>(groupId, oldName, name));
        flushable.Flush();
        // The inverse writes the old name back directly, without MakeUniqueName.
        return () => RenameGroup(groupId, oldName);
    }

    private bool HasShapes(int groupId)
    {
        // Returns true as soon as any type set is non-empty. An unknown id throws
        // KeyNotFoundException.
        foreach (HashSet<IPropertyProvider> shapes in shapesByGroup[groupId].Values)
        {
            if (shapes.Any())
            {
                return true;
            }
        }

        return false;
    }

    private string MakeUniqueName(string name, int? excludedGroupId)
    {
        IEnumerable<string> otherNames;
        // When an id is excluded, that group's own name is left out of the clash check only.
        if (!excludedGroupId.HasValue)
        {
            otherNames = groupNames.Values;
        }
        else
        {
            otherNames = groupNames.Where(entry => entry.Key != excludedGroupId).Select(entry => entry.Value);
        }

        // The clash check uses an invariant-culture, case-insensitive comparison. A name that does
        // not clash is returned unchanged.
        if (otherNames.All(other => !other.Equals(name, StringComparison.InvariantCultureIgnoreCase)))
        {
            return name;
        }

        // On a clash, every name, including the excluded group's own, is matched against a pattern
        // built around the escaped name. The capture from group 1 is read as an int and the
        // largest is kept.
        int highest = 0;
        string pattern = StringResolver.ResolveString(-1973093177) + Regex.Escape(name) + StringResolver.ResolveString(-1973093169);
        foreach (string existing in groupNames.Values)
        {
            Match match = Regex.Match(existing, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (match.Success)
            {
                // The captured text must parse as an int, otherwise Convert.ToInt32 throws.
                int number = Convert.ToInt32(match.Groups[1].Value);
                highest = Math.Max(highest, number);
            }
        }

        // Formats the name with one above the highest captured number. For example, if names
        // carrying 1 and 3 match, the result carries 4; if none match, it carries 1.
        return string.Format(StringResolver.ResolveString(-1973201151), name, highest + 1);
    }

    void IUnitConverter.ApplyUnits(UnitSet? fromUnits, UnitSet? toUnits, IMeasurementSource terrain)
    {
        // Does nothing when no group is shown. Only the current group's sets are visited, not the
        // pinned group's.
        if (currentGroupId != NoGroup)
        {
            // One visitor is built for all the shapes, and it takes currentGroupId at creation.
            ShapeVisitor visitor = CreateUnitVisitor(fromUnits, toUnits, terrain);
            int groupId = currentGroupId;

            // Each set is cast to a concrete class, so a shape in that set of another class throws
            // InvalidCastException. Only shapes that pass the filter are visited.
            IEnumerable<PointSymbolItem> symbols = shapesByGroup[groupId][typeof(PointElement)]
                .Select(shape => (PointSymbolItem)shape)
                .Where(symbol => symbol.GetShowElevationAnnotation() || symbol.IsActive() || symbol.GetShowXyAnnotation());
            foreach (PointSymbolItem symbol in symbols)
            {
                ((IPropertyProvider)symbol).Accept(visitor);
            }

            IEnumerable<BorderElement> borders = shapesByGroup[groupId][typeof(IPointSymbol)]
                .Select(shape => (BorderElement)shape)
                .Where(border => border.IsFilled() || border.IsActive() || border.IsOutlined());
            foreach (BorderElement border in borders)
            {
                ((IPropertyProvider)border).Accept(visitor);
            }

            IEnumerable<CutFillStyleSettings> settingsList = shapesByGroup[groupId][typeof(ICompositeItem)]
                .Select(shape => (CutFillStyleSettings)shape)
                .Where(settings => settings.ShowsVolume());
            foreach (CutFillStyleSettings settings in settingsList)
            {
                ((IPropertyProvider)settings).Accept(visitor);
            }

            IEnumerable<LayerNode> nodes = shapesByGroup[groupId][typeof(IScopedItem)]
                .Select(shape => (LayerNode)shape)
                .Where(node => node.ShowsVolume() || node.IsActive());
            foreach (LayerNode node in nodes)
            {
                ((IPropertyProvider)node).Accept(visitor);
            }

            // These last two sets are visited without a filter.
            foreach (DrawingPropertySet propertySet in shapesByGroup[groupId][typeof(AccountEvent)].Select(shape => (DrawingPropertySet)shape))
            {
                ((IPropertyProvider)propertySet).Accept(visitor);
            }

            foreach (StyledProjectItem item in shapesByGroup[groupId][typeof(IStrokeStyleProvider)].Select(shape => (StyledProjectItem)shape))
            {
                ((IPropertyProvider)item).Accept(visitor);
            }
        }
    }

    void IUnitConverter.ApplyUnitsTo(UnitSet? fromUnits, UnitSet? toUnits, IPropertyProvider shape, IMeasurementSource terrain)
    {
        // Converts one shape, whichever group it is in and whether or not it is shown.
        ShapeVisitor visitor = CreateUnitVisitor(fromUnits, toUnits, terrain);
        shape.Accept(visitor);
    }

    async Task IUnitConverter.ApplyUnitsAsync(
        UnitSet? fromUnits,
        UnitSet? toUnits,
        ICompositeItem layer,
        IMeasurementSource terrain,
        Func<HighlightFeature, IMeasurementSource> sourceFactory,
        Func<double, Task> progressReporter)
    {
        // Every existing grid label is dropped first. Each non-null one is removed from
        // shapeOwners and passed to graphicsLayer.Visit, and then the map is cleared.
        var settings = (CutFillStyleSettings)layer;
        if (settings.GetGridLabels() != null)
        {
            foreach (ChildItem label in settings.GetGridLabels().Values)
            {
                if (label == null)
                {
                    continue;
                }

                shapeOwners.Remove(label);
                graphicsLayer.Visit(label);
            }

            settings.SetGridLabels(null);
        }

        // A new grid is built only when spot heights are shown and the layer has a reference state
        // or a surface. Otherwise the labels stay cleared.
        bool noReference = HasNoReference(settings);
        if (settings.GetShowSpotHeightAnnotations() && !noReference)
        {
            Rectangle2 bounds = GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(settings.GetOutline()));
            // GetSpotHeightSpacing supplies the grid spacing here.
            double spacing = settings.GetSpotHeightSpacing();
            // The grid starts at the first multiple of the spacing at or above the bounds'
            // minimum. For example, with minX 3.2, maxX 11 and spacing 2, startX is ceil(1.6)*2 =
            // 4, width is 7, and there are floor(3.5)+1 = 4 columns, at 4, 6, 8 and 10.
            double startX = Math.Ceiling(bounds.GetMinX() / spacing) * spacing;
            double startY = Math.Ceiling(bounds.GetMinY() / spacing) * spacing;
            double width = bounds.GetMaxX() - startX;
            double height = bounds.GetMaxY() - startY;
            int columns = (int)Math.Floor(width / spacing) + 1;
            int rows = (int)Math.Floor(height / spacing) + 1;
            // Stored as a double so that done / total gives a fractional progress value.
            double total = columns * rows;
            // A fresh map receives an entry for every grid point, null when no label is made.
            // TryApplyUnitsAsync later relies on these keys and the null markers.
            settings.SetGridLabels(new Dictionary<Point2D, ChildItem>());

            // The measurement source is disposed when the loop ends, including when it throws.
            using (IMeasurementSource source = sourceFactory(settings))
            {
                double done = 0d;
                for (int column = 0; column < columns; column++)
                {
                    double x = startX + column * spacing;
                    for (int row = 0; row < rows; row++)
                    {
                        double y = startY + row * spacing;
                        var point = new Point2D(x, y);
                        ChildItem label = null;
                        // The filter group is rebuilt for every point. When it is null or does not
                        // contain the point, the entry stays null.
                        ItemGroup group = GridFilterFactory.CreateGroup(settings);
                        if (group != null && SurveyItemFactory.Contains(group, point))
                        {
                            // The label's value comes from the layer's source, while its height
                            // comes from the terrain at the same point.
                            double value = source.ComputeValue(point);
                            Vector32 position = GeometryHelper.WithElevation(point, terrain.ComputeValue(point));
                            label = CreateGridLabel(position, value, layer, fromUnits, toUnits);
                        }

                        settings.GetGridLabels().Add(point, label);
                        done = done + 1d;
                        // Progress is awaited after every point, so the reporter sets the pace. A
                        // 4 by 3 grid reports 1/12, 2/12 and so on up to 12/12, and then 1 once
                        // more below.
                        await progressReporter(done / total);
                    }
                }
            }
        }

        // Reported even when no grid was built, so callers always see completion.
        await progressReporter(1d);
    }

    async Task<bool> IUnitConverter.TryApplyUnitsAsync(
        UnitSet? fromUnits,
        UnitSet? toUnits,
        ICompositeItem layer,
        IMeasurementSource terrain,
        Func<HighlightFeature, IMeasurementSource> sourceFactory,
        Func<double, Task> progressReporter,
        IReadOnlyList<Rectangle2> boundaries)
    {
        var settings = (CutFillStyleSettings)layer;
        bool noReference = HasNoReference(layer);
        // A full rebuild is needed when there are no labels yet or spot heights are off. A layer
        // without a reference also takes the full path.
        bool reloadAll = settings.GetGridLabels() == null || !settings.GetShowSpotHeightAnnotations();
        if (reloadAll | noReference)
        {
            await ((IUnitConverter)this).ApplyUnitsAsync(fromUnits, toUnits, layer, terrain, sourceFactory, progressReporter);
            return true;
        }

        // Returns false without any change when the layer is hidden while spot heights are shown.
        if (!settings.IsVisible && settings.GetShowSpotHeightAnnotations())
        {
            return false;
        }

        // Only points that already have a label and lie inside at least one boundary are
        // refreshed. Null entries, meaning points outside the filter, stay null, and the filter is
        // not checked again.
        List<Point2D> points = settings.GetGridLabels().Keys
            .Where(point => settings.GetGridLabels()[point] != null && boundaries.Any(boundary => GeometryExtensions.ContainsPoint(boundary, point)))
            .ToList();
        // When no point qualifies, the loop does not run and only the final 1 is reported.
        double count = points.Count;

        using (IMeasurementSource source = sourceFactory(settings))
        {
            for (int index = 0; index < points.Count; index++)
            {
                Point2D point = points[index];
                ChildItem label = settings.GetGridLabels()[point];
                if (label != null)
                {
                    shapeOwners.Remove(label);
                    graphicsLayer.Visit(label);
                    settings.GetGridLabels()[point] = null;
                }

                double value = source.ComputeValue(point);
                Vector32 position = GeometryHelper.WithElevation(point, terrain.ComputeValue(point));
                settings.GetGridLabels()[point] = CreateGridLabel(position, value, layer, fromUnits, toUnits);
                // Reports (index + 1) / count. With 5 points the values are 0.2, 0.4 and so on up
                // to 1.0.
                await progressReporter((index + 1d) / count);
            }
        }

        await progressReporter(1d);
        return true;
    }

    private static bool HasNoReference(HighlightFeature feature)
    {
        // True only when there is neither a reference state id nor a surface.
        return !feature.GetReferenceStateId().HasValue && !feature.HasSurface();
    }

    private ChildItem CreateGridLabel(Vector32 position, double value, HighlightFeature feature, UnitSet? fromUnits, UnitSet? toUnits)
    {
        // The label is raised half a metre above the terrain, converted into the source length
        // unit. Without source units the raw 0.5 is used.
        double lift = fromUnits.HasValue
            ? MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, fromUnits.Value.LengthUnit, 0.5)
            : 0.5;
        var anchor = new Vector32(position.X, position.Y, position.Z + lift);
        // The prefix is picked by sign, with zero taking the non-negative one, and the magnitude
        // is formatted after it.
        string sign = value >= 0d ? StringResolver.ResolveString(-1973360423) : StringResolver.ResolveString(-1973303491);
        value = Math.Abs(value);
        // Conversion happens only when both unit sets are given. Otherwise the value keeps its
        // source unit and no abbreviation is added if toUnits is absent.
        double converted = fromUnits.HasValue && toUnits.HasValue
            ? MeasurementSystemHelper.ConvertTo(fromUnits.Value.LengthUnit, toUnits.Value.LengthUnit, value)
            : value;
        string unit = toUnits.HasValue ? MeasurementSystemHelper.Abbreviation(toUnits.Value.LengthUnit) : string.Empty;
        // Uses the target's number format, or a resource default when toUnits is null.
        string format = toUnits?.NumberFormat ?? StringResolver.ResolveString(-1973035297);
        string text = sign + converted.ToString(format) + unit;
        return drawingFactory.CreateText(anchor, text, feature.GetFontColor().Value, feature.GetAnnotationSize().Value, FontStyle.Center, ITextStyle.Center, feature.IsVisible);
    }

    private ShapeVisitor CreateUnitVisitor(UnitSet? fromUnits, UnitSet? toUnits, IMeasurementSource terrain)
    {
        // Passing AddOwner and RemoveOwner lets the visitor update shapeOwners for the items it
        // creates or drops.
        return new ShapeVisitor(drawingFactory, edgeColorizer, featureLookup, graphicsLayer, currentGroupId, fromUnits, toUnits, AddOwner, RemoveOwner, terrain);
    }

    /// <summary>
    /// Each of these three methods builds a visitor from the changed items and the selection flag,
    /// and runs it on the one shape.
    /// </summary>
    void IChangeApplier.ApplyAdd(IPropertyProvider shape, IReadOnlyCollection<IFlagProvider2> items, bool selected)
    {
        var visitor = new StyleUpdateVisitor(drawingLayer, objectSource, items, selected);
        shape.Accept(visitor);
    }

    void IChangeApplier.ApplyUpdate(IPropertyProvider shape, IReadOnlyCollection<IFlagProvider2> items, bool selected)
    {
        var visitor = new LabelMoveVisitor(edgeColorizer, drawingLayer, objectSource, items, selected);
        shape.Accept(visitor);
    }

    void IChangeApplier.ApplyRemove(IPropertyProvider shape, IReadOnlyCollection<IFlagProvider2> items, bool selected)
    {
        var visitor = new ReformatVisitor(drawingLayer, objectSource, items, selected);
        shape.Accept(visitor);
    }

    void IMapLayerUpdater.AddRecords(TinSurfaceStyle style, IEnumerable<IActiveSelectionView> features)
    {
        // Replaces the style's TIN features. The old ones are unregistered and passed to
        // graphicsLayer.Visit. The new sequence is copied once with ToList, and each item is
        // registered as owned by the style, which throws if an item already has an owner.
        foreach (IActiveSelectionView feature in style.GetTinFeatures())
        {
            shapeOwners.Remove((IFlagProvider2)feature);
            graphicsLayer.Visit(feature);
        }

        style.SetTinFeatures(features.ToList());
        foreach (IActiveSelectionView feature in style.GetTinFeatures())
        {
            shapeOwners.Add((IFlagProvider2)feature, style);
        }
    }

    void IMapLayerUpdater.RemoveRecords(TinSurfaceStyle style, IEnumerable<IActiveSelectionView> features)
    {
        // Follows the same replace-and-register steps as AddRecords, but for the style's contour
        // features.
        foreach (IActiveSelectionView feature in style.GetContourFeatures())
        {
            shapeOwners.Remove((IFlagProvider2)feature);
            graphicsLayer.Visit(feature);
        }

        style.SetContourFeatures(features.ToList());
        foreach (IActiveSelectionView feature in style.GetContourFeatures())
        {
            shapeOwners.Add((IFlagProvider2)feature, style);
        }
    }

    void IMapLayerUpdater.AddFeatures(BorderElement border, IEnumerable<Vector32> positions)
    {
        // The marker shape is converted once for all positions.
        ColorValue shape = PointSymbolConverter.ConvertShape(border.GetShape());
        foreach (Vector32 position in positions)
        {
            // Markers are keyed by position. A position that already has a marker is skipped, so a
            // repeated position in the input also yields only one marker.
            if (border.GetMultipoints().ContainsKey(position))
            {
                continue;
            }

            IPlottedItem marker = drawingFactory.CreatePoint(position, border.IsVisible, border.GetColor(), shape, border.GetSize(), true);
            shapeOwners.Add(marker, border);
            // A new pair holds just the primary marker, with null as its secondary.
            border.GetMultipoints().Add(position, new ValuePair(marker, null));
        }
    }

    void IMapLayerUpdater.RemoveFeatures(BorderElement border, IEnumerable<Vector32> positions)
    {
        foreach (Vector32 position in positions)
        {
            // Positions without a marker are ignored.
            if (!border.GetMultipoints().ContainsKey(position))
            {
                continue;
            }

            ValuePair markers = border.GetMultipoints()[position];
            shapeOwners.Remove(markers.GetPrimaryValue());
            graphicsLayer.Visit(markers.GetPrimaryValue());
            // The secondary marker is optional. When present, it is unregistered and passed to
            // graphicsLayer.Visit like the primary.
            if (markers.GetSecondaryValue() != null)
            {
                shapeOwners.Remove(markers.GetSecondaryValue());
                graphicsLayer.Visit(markers.GetSecondaryValue());
            }

            border.GetMultipoints().Remove(position);
        }
    }

    void IMapLayerUpdater.ApplyLayer(AreaItemData area)
    {
        // The outline is built outside the lock from the clip polygon, with each point lifted to
        // the area's water level.
        Surface2 outline = ContourBuilder.BuildShape(GeometryExtensions5.BuildRing(area.GetClipPolygon().Select(point => new Vector32(point.X, point.Y, area.GetWaterLevel()))));
        // Takes the lock on the object that objectSource.GetPayload() returns, as ApplyStyle and
        // ApplyFilter do, for the whole swap.
        lock (objectSource.GetPayload())
        {
            shapeOwners.Remove(area.GetArrow());
            graphicsLayer.Visit(area.GetArrow());
            // The old arrow object still supplies the color and highlight state for its
            // replacement, while visibility comes from the area.
            area.SetArrow(drawingFactory.CreateArrow(outline, area.GetArrow().Color, area.IsVisible, area.GetArrow().IsHighlighted()));
            shapeOwners.Add(area.GetArrow(), area);
        }
    }

    void IMapLayerUpdater.ApplyStyle(DrawingPropertySet propertySet)
    {
        lock (objectSource.GetPayload())
        {
            // Selection is read before the notes are cleared, so that it can be carried over to
            // the rebuilt labels and notes. Reading it after Clear would always give false.
            bool selected = propertySet.GetNotes().Any(note => note.IsSelectionVisible());
            foreach (IPlottedItem label in propertySet.GetLabels())
            {
                shapeOwners.Remove(label);
                graphicsLayer.Visit(label);
            }

            foreach (IActiveSelectionView note in propertySet.GetNotes())
            {
                shapeOwners.Remove((IFlagProvider2)note);
                graphicsLayer.Visit(note);
            }

            propertySet.GetLabels().Clear();
            propertySet.GetNotes().Clear();

            // The new slope points and lines are registered as owned by the property set, and
            // selected when any old note showed selection.
            foreach (IPlottedItem label in featureLookup.CreateSlopePoints(propertySet))
            {
                propertySet.GetLabels().Add(label);
                shapeOwners.Add(label, propertySet);
                if (selected)
                {
                    drawingLayer.SetSelected(label, true);
                }
            }

            foreach (IActiveSelectionView note in featureLookup.CreateSlopeLines(propertySet))
            {
                propertySet.GetNotes().Add(note);
                shapeOwners.Add((IFlagProvider2)note, propertySet);
                if (selected)
                {
                    drawingLayer.SetSelected(note, true);
                }
            }
        }
    }

    void IMapLayerUpdater.ApplyFilter(LayerNode node)
    {
        // Returns without change unless IsReadOnly() is true.
        if (!node.IsReadOnly())
        {
            return;
        }

        lock (objectSource.GetPayload())
        {
            // The highlight is optional, so it is released only when present and re-registered
            // only when the rebuild returns one.
            if (node.GetHighlight() != null)
            {
                shapeOwners.Remove(node.GetHighlight());
                graphicsLayer.Visit(node.GetHighlight());
            }

            foreach (IVisibleElement part in node.GetParts())
            {
                shapeOwners.Remove(part);
                graphicsLayer.Visit(part);
            }

            // Item1 becomes the node's parts and Item2 its highlight. Each is registered as owned
            // by the node.
            Tuple<List<IVisibleElement>, IVisibleColorItem> parts = featureLookup.CreateLayerShapes(node);
            node.SetParts(parts.Item1);
            foreach (IVisibleElement part in node.GetParts())
            {
                shapeOwners.Add(part, node);
            }

            node.SetHighlight(parts.Item2);
            if (node.GetHighlight() != null)
            {
                shapeOwners.Add(node.GetHighlight(), node);
            }
        }
    }

    void IAttachable.Attach(IPropertyProvider shape)
    {
        // The group comes from GetHeight() and the kind from GetValueType(). Both must already
        // exist as keys, so attaching to the pinned group before Start throws.
        shapesByGroup[shape.GetHeight()][shape.GetValueType()].Add(shape);
        // A shape outside the shown groups is only stored; the next switch to its group registers
        // it.
        if (IsShown(shape.GetHeight()))
        {
            shape.Accept(registrar);
        }
    }

    void IItemAcceptor.Accept(IPropertyProvider shape)
    {
        // Mirrors Attach by unregistering while the shape is still in its set. HashSet.Remove on
        // an absent shape returns false rather than throwing.
        if (IsShown(shape.GetHeight()))
        {
            shape.Accept(removeVisitor);
        }

        shapesByGroup[shape.GetHeight()][shape.GetValueType()].Remove(shape);
    }

    IReadOnlyList<IPropertyProvider> ICollectionQuery.GetAllItems()
    {
        // Covers every group, including pinned, whichever group is shown.
        return shapesByGroup.SelectMany(group => group.Value.SelectMany(entry => entry.Value)).ToList();
    }

    IReadOnlyList<IPropertyProvider> ICollectionQuery.GetItemsPage(int? groupId)
    {
        // While no group is shown the result is empty, even when groupId is given. Pinned shapes
        // are not added.
        if (currentGroupId != NoGroup)
        {
            int group = groupId ?? currentGroupId;
            return shapesByGroup[group].SelectMany(entry => entry.Value).ToList();
        }

        return new List<IPropertyProvider>();
    }

    IReadOnlyList<T> ICollectionQuery.GetItemsPage<T>(int? groupId)
    {
        if (currentGroupId != NoGroup)
        {
            int group = groupId ?? currentGroupId;
            // The type parameter must be one of CreateTypeMap's keys, otherwise the lookup throws.
            return shapesByGroup[group][typeof(T)].Select(shape => (T)shape).ToList();
        }

        return new List<T>();
    }

    IReadOnlyList<IPropertyProvider> ICollectionQuery.GetItemsOrDefault(int? groupId)
    {
        if (currentGroupId != NoGroup)
        {
            int group = groupId ?? currentGroupId;
            IEnumerable<IPropertyProvider> shapes = shapesByGroup[group].SelectMany(entry => entry.Value);
            // Pinned shapes are appended unless the pinned group itself was asked for, so none
            // appear twice. For example, 3 shapes in group 2 and 1 pinned give 4.
            if (group != PinnedGroup)
            {
                shapes = shapes.Concat(shapesByGroup[PinnedGroup].SelectMany(entry => entry.Value));
            }

            return shapes.ToList();
        }

        return new List<IPropertyProvider>();
    }

    /// <summary>
    /// The group's shapes of one kind plus the pinned ones of that kind, as GetItemsOrDefault
    /// gives them for all kinds.
    /// </summary>
    public IReadOnlyList<T> GetItemsOrDefault<T>(int? groupId) where T : IPropertyProvider
    {
        if (currentGroupId != NoGroup)
        {
            int group = groupId ?? currentGroupId;
            IEnumerable<T> shapes = shapesByGroup[group][typeof(T)].Select(shape => (T)shape);
            if (group != PinnedGroup)
            {
                shapes = shapes.Concat(shapesByGroup[PinnedGroup][typeof(T)].Select(shape => (T)shape));
            }

            return shapes.ToList();
        }

        return new List<T>();
    }

    IPropertyProvider IItemResolver.ResolveItem(IFlagProvider2 flag)
    {
        // Returns null for an item without a recorded owner.
        if (shapeOwners.ContainsKey(flag))
        {
            return shapeOwners[flag];
        }

        return null;
    }

    void IStartable2.Start()
    {
        // Clears all groups and names, then re-creates only the pinned group's entry, so id
        // numbering restarts at 0.
        currentGroupId = NoGroup;
        shapesByGroup.Clear();
        shapesByGroup.Add(PinnedGroup, CreateTypeMap());
        nextGroupId = 0;
        groupNames.Clear();
        stateSubject.OnNext(ObservableBoolean.Default);
        shapeOwners.Clear();
    }

    private bool IsShown(int groupId)
    {
        // The pinned group counts as shown in every state, including while no group is selected.
        return currentGroupId == groupId || groupId == PinnedGroup;
    }

    private IReadOnlyList<T> GetItemsWithPinned<T>(int? groupId)
    {
        if (currentGroupId != NoGroup)
        {
            int group = groupId ?? currentGroupId;
            IEnumerable<T> groupShapes = shapesByGroup[group][typeof(T)].Select(shape => (T)shape);
            IEnumerable<T> pinnedShapes = shapesByGroup[PinnedGroup][typeof(T)].Select(shape => (T)shape);
            return groupShapes.Concat(pinnedShapes).ToList();
        }

        return new List<T>();
    }

    private void AddOwner(IFlagProvider2 flag, IPropertyProvider shape)
    {
        // Dictionary.Add throws ArgumentException if the item already has an owner.
        shapeOwners.Add(flag, shape);
    }

    private void RemoveOwner(IFlagProvider2 flag)
    {
        // Removing an item without an owner does nothing.
        shapeOwners.Remove(flag);
    }
}
