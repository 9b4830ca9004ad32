/*
 * Builds derived drawing items from the current base items of an item collection and adds them
 * back through an item factory. Each command method snapshots the base items, reads counters from
 * the selection list and event stream, and creates items inside a `DeferChanges` scope on the
 * observable list. `MoveByOffset` and `MoveTo` convert two lengths to core units and hand them to
 * `BuildSections`. `BuildSections` samples every path into cross sections, creates either sample
 * lines or section lines plus a boundary ring, and then begins one host session per path with
 * spacing, width and length entries. The remaining commands offset geometry, trace outlines into
 * line items, turn surfaced features into marker items, or run a style visitor over every item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Keeps no state of its own beyond the injected collaborators, so each command reads the
/// collection afresh and nothing carries over between calls.
/// </summary>
internal sealed class SectionExporter : IMoveCommands
    {
    /// <summary>
    /// Supplies both the user-to-core conversion in the commands and the unit set that
    /// `BuildSections` converts from when it fills its report entries.
    /// </summary>
    private readonly IUnitSettings2 _unitSettings;
    private readonly DrawingStyle _drawingStyle;
    private readonly IConverterFactory _converterFactory;
    private readonly IListSelection _listSelection;
    private readonly IFileDialogService _fileDialogService;
    private readonly IObservableList _observableList;
    private readonly IItemFactory _itemFactory;
    private readonly IStyleWriter _styleWriter;
    private readonly IItemCollection3 _items;
    private readonly DefaultStyles _defaultStyles;
    /// <summary>
    /// Gives elevations for 2D points through `GetPage` and a measurement source for coordinate
    /// lookup through `GetItemAt`.
    /// </summary>
    private readonly IPagedSource _pagedSource;
    /// <summary>
    /// `GetIndex` supplies the index argument passed to most factory calls; the profile branch
    /// passes `GetCount` instead.
    /// </summary>
    private readonly IEventStreamProvider _eventStream;

    public SectionExporter(
        IUnitSettings2 unitSettings,
        DrawingStyle drawingStyle,
        IConverterFactory converterFactory,
        IListSelection listSelection,
        IFileDialogService fileDialogService,
        IObservableList observableList,
        IItemFactory itemFactory,
        IStyleWriter styleWriter,
        IItemCollection3 items,
        DefaultStyles defaultStyles,
        IPagedSource pagedSource,
        IEventStreamProvider eventStream)
        {
        _unitSettings = unitSettings;
        _drawingStyle = drawingStyle;
        _converterFactory = converterFactory;
        _listSelection = listSelection;
        _fileDialogService = fileDialogService;
        _observableList = observableList;
        _itemFactory = itemFactory;
        _styleWriter = styleWriter;
        _items = items;
        _defaultStyles = defaultStyles;
        _pagedSource = pagedSource;
        _eventStream = eventStream;
        }

    /// <summary>
    /// Produces section lines with a boundary ring, because `BuildSections` gets `profiles` false
    /// and asks the sampler for both sides.
    /// </summary>
    Task IMoveCommands.MoveByOffset(double spacing, double width)
        {
        // Both lengths leave here already in core units; `BuildSections` uses them unchanged for
        // sampling and only converts them again for its report entries.
        double spacingInMeters = _unitSettings.LengthToCore(spacing);
        double widthInMeters = _unitSettings.LengthToCore(width);
        BuildSections(false, spacingInMeters, widthInMeters, true);
        return Task.CompletedTask;
        }

    /// <summary>
    /// Produces two-point profile sample lines, with `profiles` true and the sampler's `both` flag
    /// false.
    /// </summary>
    Task IMoveCommands.MoveTo(double spacing, double width)
        {
        double spacingInMeters = _unitSettings.LengthToCore(spacing);
        double widthInMeters = _unitSettings.LengthToCore(width);
        BuildSections(true, spacingInMeters, widthInMeters, false);
        return Task.CompletedTask;
        }

    /// <summary>
    /// Runs wholly synchronously despite being async, since no await occurs; the returned task is
    /// already complete when it returns.
    /// </summary>
    async Task IMoveCommands.ScaleBy(double distance, double elevation)
        {
        double offset = _unitSettings.LengthToCore(distance);
        double zOffset = _unitSettings.LengthToCore(elevation);
        // Both lists come from the same snapshot, so an item that implements both interfaces is
        // offset twice, once as a line feature and once as a point feature.
        List<IStyledItem> styledItems = _items.GetBaseItems().OfType<IStyledItem>().ToList();
        List<IStrokeStyleProvider> strokeItems = _items.GetBaseItems().OfType<IStrokeStyleProvider>().ToList();
        var failedNames = new List<string>();

        using (IMeasurementSource source = _pagedSource.GetItemAt(null, 100))
        using (_observableList.DeferChanges())
            {
            foreach (IStyledItem item in styledItems)
                {
                // `Item1` of the result holds polygons and `Item2` holds open lines, both offset
                // by the core-unit distance with round joins.
                var result = OffsetGeometry.OffsetLineFeatures(item.GetStyle(), offset, AnalysisProfile.Round, false);

                foreach (ItemSequence polygon in result.Item1)
                    {
                    // Only Z is shifted, by the converted elevation: a vertex (10, 5, 100) with a
                    // `zOffset` of 2 becomes (10, 5, 102).
                    ItemSequence shifted = GeometryExtensions5.BuildRing(polygon.Select(p => new Vector32(p.X, p.Y, p.Z + zOffset)));
                    _converterFactory.CreateFromMde(shifted);
                    }

                foreach (ItemList line in result.Item2)
                    {
                    ItemList shifted = GeometryExtensions4.MakeValidRing(line.Select(p => new Vector32(p.X, p.Y, p.Z + zOffset)));
                    _converterFactory.CreateFromHpu(shifted);
                    }

                // An item whose offset yields neither polygons nor lines is recorded by display
                // name, and no geometry is created for it.
                if (result.Item1.Count == 0 && result.Item2.Count == 0)
                    {
                    failedNames.Add(LabelHelper.GetDisplayName(item));
                    }
                }

            foreach (IStrokeStyleProvider item in strokeItems)
                {
                // Point features yield only polygons, so these items take the polygon path alone.
                List<ItemSequence> polygons = OffsetGeometry.OffsetPointFeatures(item.GetStrokeStyle(), offset, AnalysisProfile.Round, false);

                foreach (ItemSequence polygon in polygons)
                    {
                    ItemSequence shifted = GeometryExtensions5.BuildRing(polygon.Select(p => new Vector32(p.X, p.Y, p.Z + zOffset)));
                    _converterFactory.CreateFromMde(shifted);
                    }

                if (polygons.Count == 0)
                    {
                    failedNames.Add(LabelHelper.GetDisplayName(item));
                    }
                }
            }
        }

    /// <summary>
    /// Created strokes are gathered in a list and added to the collection in one batch after the
    /// deferral scope has closed.
    /// </summary>
    Task IMoveCommands.UndoMove()
        {
        List<IMarkerStyle> markers = _items.GetBaseItems().OfType<IMarkerStyle>().ToList();
        List<HighlightFeature> features = _items.GetBaseItems().OfType<HighlightFeature>().ToList();
        var created = new List<IStrokeStyleProvider>();

        using (_observableList.DeferChanges())
            {
            // Read once before the loops, so every stroke created by this call shares the same
            // selection count and index.
            int selectedCount = _listSelection.GetSelectedCount();
            int index = _eventStream.GetIndex();

            foreach (IMarkerStyle marker in markers)
                {
                // The traced outline has a leader plus member rings, and each becomes its own
                // stroke: a leader with two members yields three strokes for one marker.
                ElementGroup outline = MeshExtensions.TraceOutline(marker.Tin);
                IStrokeStyleProvider stroke = _itemFactory.CreateExtendedLineStyle(marker.GetName(), marker.GetOrder(), selectedCount, index, true, outline.GetLeader(), _defaultStyles.PolyLineThickness, _defaultStyles.PolyLineColor, false, false, null, null);
                created.Add(stroke);

                foreach (ItemSequence member in outline.GetMembers())
                    {
                    stroke = _itemFactory.CreateExtendedLineStyle(marker.GetName(), marker.GetOrder(), selectedCount, index, true, member, _defaultStyles.PolyLineThickness, _defaultStyles.PolyLineColor, false, false, null, null);
                    created.Add(stroke);
                    }

                // The marker is unchecked only after all its strokes exist; highlight features
                // below are left checked.
                _styleWriter.SetItemChecked(marker, false);
                }

            using (IMeasurementSource source = _pagedSource.GetItemAt(null, 100))
                {
                foreach (HighlightFeature feature in features)
                    {
                    ItemGroup group = GridFilterFactory.CreateGroup(feature);
                    // Each primary point is resolved through the measurement source, so the outer
                    // ring carries the values that source returns rather than the feature's raw
                    // points.
                    ItemSequence outer = GeometryExtensions5.BuildRing(group.GetPrimary().Select(p => source.GetCoordinateWithValue(p)));
                    IStrokeStyleProvider stroke = _itemFactory.CreateExtendedLineStyle(feature.GetName(), feature.GetOrder(), selectedCount, index, true, outer, _defaultStyles.PolyLineThickness, _defaultStyles.PolyLineColor, false, false, null, null);
                    created.Add(stroke);

                    // Each hole becomes a separate stroke with the same name and order as the
                    // outer ring, not a hole inside it.
                    foreach (ReadOnlyPointList hole in group.GetItems())
                        {
                        ItemSequence inner = GeometryExtensions5.BuildRing(hole.Select(p => source.GetCoordinateWithValue(p)));
                        stroke = _itemFactory.CreateExtendedLineStyle(feature.GetName(), feature.GetOrder(), selectedCount, index, true, inner, _defaultStyles.PolyLineThickness, _defaultStyles.PolyLineColor, false, false, null, null);
                        created.Add(stroke);
                        }
                    }
                }
            }

        // `AddRange` is skipped when nothing was created, so an empty collection produces no add
        // call.
        if (created.Any())
            {
            _items.AddRange(created);
            }

        return Task.CompletedTask;
        }

    Task IMoveCommands.RedoMove()
        {
        List<HighlightFeature> features = _items.GetBaseItems().OfType<HighlightFeature>().ToList();
        var created = new List<IMarkerStyle>();

        using (_observableList.DeferChanges())
            {
            int selectedCount = _listSelection.GetSelectedCount();
            int index = _eventStream.GetIndex();
            // Drawing style values are read once, and every marker created in this call shares
            // them.
            Color tinColor = _drawingStyle.TinLineColor;
            Color contourColor = _drawingStyle.ContourLineColor;
            double contourInterval = _drawingStyle.ContourInterval;
            LineThickness tinThickness = _drawingStyle.TinLineThickness;

            foreach (HighlightFeature feature in features)
                {
                // Features without a surface are skipped entirely and keep their checked state.
                if (feature.HasSurface())
                    {
                    IMarkerStyle marker = _itemFactory.CreateTextStyle(feature.GetName(), feature.GetOrder(), selectedCount, index, true, feature.GetSurface(), tinColor, tinThickness, true, false, contourColor, contourInterval, false, null, null);
                    created.Add(marker);
                    _styleWriter.SetItemChecked(feature, false);
                    }
                }
            }

        if (created.Any())
            {
            _items.AddRange(created);
            }

        return Task.CompletedTask;
        }

    Task IMoveCommands.ResetMove()
        {
        IReadOnlyCollection<IPropertyProvider> items = _items.GetBaseItems();
        // The visitor captures the selection count and index once, so every visited item sees the
        // values from the start of the call.
        var visitor = new StyleApplyVisitor(_itemFactory, _defaultStyles, _listSelection.GetSelectedCount(), _eventStream.GetIndex());

        using (_observableList.DeferChanges())
            {
            foreach (IPropertyProvider item in items)
                {
                item.Accept(visitor);
                }
            }

        return Task.CompletedTask;
        }

    /// <summary>
    /// Drapes a frame list onto elevations: each 2D point takes its Z from `GetPage` before the
    /// ring is validated.
    /// </summary>
    private ItemList ToLinePath(ReadOnlyFrameList frames)
        {
        return GeometryExtensions4.MakeValidRing(frames.Select(ToElevatedPoint).ToList());
        }

    /// <summary>
    /// Same as `ToLinePath` but flattens every point to Z = 0, which the profile branch of
    /// `BuildSections` uses.
    /// </summary>
    private ItemList ToProfilePath(ReadOnlyFrameList frames)
        {
        return GeometryExtensions4.MakeValidRing(frames.Select(p => GeometryHelper.ToVector(p, 0d)).ToList());
        }

    private Vector32 ToElevatedPoint(Point2D point)
        {
        return _pagedSource.GetPage(point, null);
        }

    /// <summary>
    /// Keeps only the first and last vertex of a section line, giving a two-point path; the
    /// section's numeric value in `Item2` is dropped.
    /// </summary>
    private static ReadOnlyFrameList ToSampleLine(Tuple<ItemList, double> section)
        {
        var points = new List<Point2D>();
        points.Add(GeometryHelper.ToPoint2D(section.Item1.First()));
        points.Add(GeometryHelper.ToPoint2D(section.Item1.Last()));
        return GeometryExtensions4.MakeValidPath(points);
        }

    /// <summary>
    /// Every styled item path and every converted layer path is handled one by one, and each path
    /// gets its own sections, naming lookup and host session.
    /// </summary>
    private void BuildSections(bool profiles, double spacing, double width, bool both)
        {
        List<IStyledItem> styledItems = _items.GetBaseItems().OfType<IStyledItem>().ToList();
        List<IStyledLayer> layers = _items.GetBaseItems().OfType<IStyledLayer>().ToList();
        var paths = new List<ItemList>();
        paths.AddRange(styledItems.Select(item => item.GetStyle()));

        if (profiles)
            {
            // Profiles use flat layer paths and section lines use elevation-draped ones; styled
            // item paths are taken as they are in both cases.
            paths.AddRange(layers.Select(layer => ToProfilePath(layer.GetLayerKind())));
            }
        else
            {
            paths.AddRange(layers.Select(layer => ToLinePath(layer.GetLayerKind())));
            }

        string groupName = profiles ? StringResources.SectionProfiles : StringResources.SectionLines;
        string itemName = profiles ? StringResources.SectionProfile : DrawingResources.CrossSectionItemName;

        using (_observableList.DeferChanges())
            {
            foreach (ItemList path in paths)
                {
                // Looked up per path inside the loop, so the group index and the name derived from
                // it can change as earlier paths add items.
                int groupIndex = _listSelection.IndexOfName(groupName);
                int? sectionIndex = ParseSectionIndex(_listSelection.GetNameAt(groupIndex));
                // A trailing number parsed from the group's name is appended through a formatted
                // resource string; otherwise the bare item name is used.
                string name = sectionIndex.HasValue
                    ? itemName + string.Format(StringResolver.ResolveString(-1973388471), sectionIndex.Value)
                    : itemName;

                int index = _eventStream.GetIndex();
                LineThickness thickness = _drawingStyle.PolyLineThickness;
                Color color = _drawingStyle.PolylineColor;
                // Each tuple pairs a section polyline with a numeric value that becomes the item's
                // label after rounding.
                List<Tuple<ItemList, double>> sections = CurveSampler.SampleCurve(path, spacing, width, both);

                if (profiles)
                    {
                    List<ReadOnlyFrameList> sampleLines = sections.Select(ToSampleLine).ToList();
                    for (int i = 0; i < sampleLines.Count; i++)
                        {
                        // Rounding is to even at midpoints, so 12.5 gives label 12 and 13.5 gives
                        // label 14.
                        int label = RoundToInt(sections[i].Item2);
                        _itemFactory.CreateColorLabel(name, label, groupIndex, _eventStream.GetCount(), true, sampleLines[i], color, false, null, null);
                        }
                    }
                else
                    {
                    for (int i = 0; i < sections.Count; i++)
                        {
                        int label = RoundToInt(sections[i].Item2);
                        _itemFactory.CreateLineStyle(name, label, groupIndex, index, true, sections[i].Item1, thickness, color, false, null, null);
                        }

                    // The boundary walks forward along section start points, then back along end
                    // points, so the ring encloses the swept corridor: path start, accepted
                    // section[0] points, last section end, then accepted section[2] points in
                    // reverse.
                    var boundary = new List<Vector32>();
                    boundary.Add(path.First());

                    var forwardIndex = new SegmentIndex2(50d, 250);
                    // Each section line needs at least three vertices, because index 0, 1 and 2
                    // are read; `sections.Last()` below throws if sampling returned no sections.
                    for (int i = 0; i < sections.Count; i++)
                        {
                        ItemList section = sections[i].Item1;
                        Vector32 start = section[0];
                        var segment = new PointPair2(GeometryHelper.ToPoint2D(start), GeometryHelper.ToPoint2D(section[1]));
                        // A start is taken only when its segment to the middle vertex has no near
                        // site already in the index, which thins crowded sections; the last
                        // section is always taken so the ring reaches the far end.
                        if (i == sections.Count - 1 || !forwardIndex.HasNearestSite(segment, false))
                            {
                            forwardIndex.AddSite(segment);
                            boundary.Add(start);
                            }
                        }

                    boundary.Add(sections.Last().Item1.Last());

                    var backwardIndex = new SegmentIndex2(50d, 250);
                    for (int i = sections.Count - 1; i >= 0; i--)
                        {
                        ItemList section = sections[i].Item1;
                        Vector32 end = section[2];
                        var segment = new PointPair2(GeometryHelper.ToPoint2D(end), GeometryHelper.ToPoint2D(section[1]));
                        // The backward pass mirrors the forward one using end points, and the
                        // first section is always kept so the ring closes near the path start.
                        if (i == 0 || !backwardIndex.HasNearestSite(segment, false))
                            {
                            backwardIndex.AddSite(segment);
                            boundary.Add(end);
                            }
                        }

                    ItemSequence ring = GeometryExtensions5.BuildRing(boundary);
                    // No boundary item is created when the ring cannot be built or is not simple,
                    // for example when the thinned points cross each other.
                    if (ring != null && GeometryExtensions5.IsSimple(ring))
                        {
                        _itemFactory.CreateExtendedLineStyle(StringResources.Boundary, null, groupIndex, index, true, ring, thickness, color, false, false, null, null);
                        }
                    }

                // The length is measured on the original path, not on the sections.
                double length = GeometryExtensions4.GetLength(GeometryExtensions4.ToPath(path));
                UnitSet units = _unitSettings.GetUnitSetOrDefault();
                // The unit set is fetched again before each conversion, and each value is
                // converted from that set's length unit to meters.
                double lengthInMeters = MeasurementSystemHelper.ConvertTo(units.LengthUnit, LengthUnit.Meter, length);
                units = _unitSettings.GetUnitSetOrDefault();
                double widthInMeters = MeasurementSystemHelper.ConvertTo(units.LengthUnit, LengthUnit.Meter, width);
                units = _unitSettings.GetUnitSetOrDefault();
                double spacingInMeters = MeasurementSystemHelper.ConvertTo(units.LengthUnit, LengthUnit.Meter, spacing);

                // Entries are added in a fixed order: spacing, then width, then length.
                var entries = new List<IReportEntry>();

                var spacingEntry = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973151617) };
                spacingEntry.SetValue(spacingInMeters);
                entries.Add(spacingEntry);

                var widthEntry = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973151734) };
                widthEntry.SetValue(widthInMeters);
                entries.Add(widthEntry);

                var lengthEntry = new MetricEntry<double> { Name = StringResolver.ResolveString(-1973151706) };
                lengthEntry.SetValue(lengthInMeters);
                entries.Add(lengthEntry);

                // A session begins once per path, inside the loop, stamped with the current UTC
                // time and named by which branch ran.
                HostBridge.BeginSession(
                    profiles ? StringResolver.ResolveString(-1973151266) : StringResolver.ResolveString(-1973151688),
                    string.Empty,
                    ApplicationInfo.Application,
                    DateTime.UtcNow,
                    entries,
                    false);
                }
            }
        }

    /// <summary>
    /// Returns the integer inside the last parenthesized part of a name that passes the suffix
    /// check: for a passing name ending "(3)", splitting on '(' gives a last part "3)", trimming
    /// gives "3", and the result is 3. Non-numeric content yields null, and a null name throws when
    /// `EndsWith` is called.
    /// </summary>
    internal static int? ParseSectionIndex(string name)
        {
        if (name.EndsWith(StringResolver.ResolveString(-1973322067)))
            {
            string[] parts = name.Split('(');
            if (parts.Any())
                {
                int value;
                // `TryParse` uses the default integer style, which also accepts surrounding
                // whitespace such as " 3".
                if (int.TryParse(parts.Last().TrimEnd(')'), out value))
                    {
                    return value;
                    }
                }
            }

        return null;
        }

    /// <summary>
    /// Uses `Math.Round`'s default to-even midpoint rule before casting: 2.5 gives 2, 3.5 gives 4,
    /// and -2.5 gives -2.
    /// </summary>
    internal static int RoundToInt(double value)
        {
        return (int)Math.Round(value);
        }
    }
