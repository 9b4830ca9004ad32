/*
 * Edits the selected drawing shapes (lines, boundaries, points and point symbols) against a
 * surface from the paged source, and merges or converts selected items into new ones. Most
 * commands read the current selection from the item collection and split it by runtime type. They
 * rewrite each item's geometry through the style writer inside a deferred-change scope on the
 * observable list, so listeners get one batch. Length inputs go through the unit settings into
 * core units first. Merge and conversion commands create the new item through the item factory and
 * remove the originals through the entity visitor inside that scope, then add the new item to the
 * item collection after the scope closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Resources.L10N.Biz;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Vs.Engine.Feature.Contract.Transform;

using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Holds only the injected services and no mutable state of its own, so every public command reads
/// the selection fresh each time it runs.
/// </summary>
internal sealed class ShapeEditor : ISurfaceSimplifier
{
    private readonly IUnitSettings2 _unitSettings;
    private readonly IPagedSource _surfaceSource;
    private readonly IListSelection _listSelection;
    private readonly IFileDialogService _dialogService;
    private readonly IProjectItemNamer _itemNamer;
    private readonly IObservableList _observableList;
    private readonly IProgressDialogService _progressDialogService;
    private readonly IItemFactory _itemFactory;
    private readonly IStyleWriter _styleWriter;
    private readonly IEntityVisitor _entityVisitor;
    private readonly IItemCollection3 _itemCollection;
    private readonly DefaultStyles _defaultStyles;
    private readonly IDocumentModel _documentModel;
    private readonly IEventStreamProvider _eventStreamProvider;

    /// <summary>
    /// Stores each dependency as given; nothing is called until a command runs.
    /// </summary>
    public ShapeEditor(IUnitSettings2 unitSettings, IPagedSource surfaceSource, IListSelection listSelection, IFileDialogService dialogService, IProjectItemNamer itemNamer, IObservableList observableList, IProgressDialogService progressDialogService, IItemFactory itemFactory, IStyleWriter styleWriter, IEntityVisitor entityVisitor, IItemCollection3 itemCollection, DefaultStyles defaultStyles, IDocumentModel documentModel, IEventStreamProvider eventStreamProvider)
    {
        _unitSettings = unitSettings;
        _surfaceSource = surfaceSource;
        _listSelection = listSelection;
        _dialogService = dialogService;
        _itemNamer = itemNamer;
        _observableList = observableList;
        _progressDialogService = progressDialogService;
        _itemFactory = itemFactory;
        _styleWriter = styleWriter;
        _entityVisitor = entityVisitor;
        _itemCollection = itemCollection;
        _defaultStyles = defaultStyles;
        _documentModel = documentModel;
        _eventStreamProvider = eventStreamProvider;
    }

    /// <summary>
    /// Resamples every selected line and boundary at the given spacing, converted to core units.
    /// Height values come from the surface through its ComputeRangeValue delegate. The work is
    /// synchronous, so the task is already complete when returned.
    /// </summary>
    public Task SetTopAsync(double value)
    {
        // The lambdas capture the surface, so they must run before it is disposed.
        // ForEachSelectedShape calls them synchronously inside this using block.
        using (var surface = _surfaceSource.GetItemAt(null, 100))
        {
            var meters = _unitSettings.LengthToCore(value);
            ForEachSelectedShape(line => ResampleLine(surface, line, meters), boundary => ResampleBoundary(surface, boundary, meters));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Fillets every selected line and boundary using the given distance and the document tolerance
    /// in meters; the surface supplies heights as in the other edit commands.
    /// </summary>
    public Task SetBottomAsync(double value)
    {
        var meters = _unitSettings.LengthToCore(value);
        using (var surface = _surfaceSource.GetItemAt(null, 100))
        {
            var tolerance = _documentModel.ToleranceMeters();
            ForEachSelectedShape(line => FilletLine(surface, line, meters, tolerance), boundary => FilletBoundary(surface, boundary, meters, tolerance));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Offsets every selected line and boundary by the given distance, with the document tolerance
    /// passed alongside. The argument order here is tolerance before distance, which is the reverse
    /// of the fillet command.
    /// </summary>
    public Task SetSpacingAsync(double value)
    {
        using (var surface = _surfaceSource.GetItemAt(null, 100))
        {
            var tolerance = _documentModel.ToleranceMeters();
            var meters = _unitSettings.LengthToCore(value);
            ForEachSelectedShape(line => OffsetLine(surface, line, tolerance, meters), boundary => OffsetBoundary(surface, boundary, tolerance, meters));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Converts the tolerance and starts the 2D or 3D simplification. Any other SimplifyType throws
    /// before any selection is read.
    /// </summary>
    public Task SimplifyAsync(SimplifyType simplifyType, double tolerance)
    {
        // Writes a log entry tagged with the drawing, editing and shapes categories before any
        // work starts.
        ResourceLoader.CreateReader().Log(ResourceLoader.GetResourceStream(), ",9e;s-RONo", new object[] { LogCategory2.Drawing, LogCategory2.Editing, LogCategory2.Shapes, StringResolver.ResolveString(-1973156124) });

        // The tolerance is converted to meters, like the values of the other commands.
        var meters = _unitSettings.LengthToCore(tolerance);
        if (simplifyType == SimplifyType.SimplifyIn2D)
        {
            // The simplify task is returned, so callers see completion only after the progress
            // dialog work finishes.
            return SimplifyIn2DAsync(meters);
        }
        else if (simplifyType == SimplifyType.SimplifyIn3D)
        {
            return SimplifyIn3DAsync(meters);
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Drapes the selection onto the surface. Each selected vertex keeps its X and Y and takes the
    /// surface coordinate found at that spot. Points, lines, boundaries and point symbols are
    /// handled in that order, all in one deferred batch.
    /// </summary>
    public Task RunSimplificationAsync()
    {
        var nodes = _itemCollection.GetItems();
        IList<IStyledItem> lines = nodes.Where(n => n.SelectedItem is IStyledItem).Select(n => (IStyledItem)n.SelectedItem).ToList();
        IList<IStrokeStyleProvider> boundaries = nodes.Where(n => n.SelectedItem is IStrokeStyleProvider).Select(n => (IStrokeStyleProvider)n.SelectedItem).ToList();
        IList<PointElement> points = nodes.Where(n => n.SelectedItem is PointElement).Select(n => (PointElement)n.SelectedItem).ToList();
        // Symbols keep their tree node rather than the item, because the node's child features are
        // needed when draping.
        IList<ITreeNode> symbols = nodes.Where(n => n.SelectedItem is IPointSymbol).ToList();

        using (var surface = _surfaceSource.GetItemAt(null, 100))
        {
            // When none of the four kinds is selected, nothing is rewritten; the surface is still
            // fetched and disposed.
            if (boundaries.Any() || lines.Any() || points.Any() || symbols.Any())
            {
                using (_observableList.DeferChanges())
                {
                    foreach (var point in points)
                    {
                        DrapePoint(surface, point);
                    }

                    foreach (var line in lines)
                    {
                        DrapeLine(surface, line);
                    }

                    foreach (var boundary in boundaries)
                    {
                        DrapeBoundary(surface, boundary);
                    }

                    foreach (var node in symbols)
                    {
                        var children = node.GetItems();
                        // A node with no children passes null, which makes DrapeSymbol fall back
                        // to the symbol's own features.
                        DrapeSymbol(surface, (IPointSymbol)node.SelectedItem, children?.OfType<IPlottedItem>().ToList());
                    }
                }
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Joins two or more selected polylines end to end into one new line that replaces them. Any
    /// failure shows a message and returns with the drawing unchanged.
    /// </summary>
    public async Task CancelAsync()
    {
        var nodes = _itemCollection.GetItems().ToList();
        // Needs at least two selected nodes, and every selected item must be a line; a single
        // stray point or boundary aborts the whole merge.
        if (nodes.Count < 2 || !nodes.All(n => n.SelectedItem is IStyledItem))
        {
            await _dialogService.RenameAsync(DrawingResources.CouldNotMergePolylinesNoItemsMessage, DrawingResources.CouldNotMergePolylinesCaption);
            return;
        }

        var lines = nodes.Where(n => n.SelectedItem is IStyledItem).Select(n => (IStyledItem)n.SelectedItem).ToList();
        var first = lines[0];
        var name = first.GetName();
        var color = first.GetColor();
        var thickness = first.Width;
        // The merged chain starts as the first line's vertices. The other lines wait in remaining
        // until one of them touches an end of the chain.
        var merged = first.GetStyle().ToList();
        lines.RemoveAt(0);

        var remaining = new List<ItemList>();
        remaining.AddRange(lines.Select(l => l.GetStyle()));

        // Each pass attaches exactly one remaining line. A line whose ends are not near either
        // chain end fails the pass and aborts the merge with the end-point message.
        while (remaining.Count > 0)
        {
            var start = merged.First();
            var end = merged.Last();
            var joined = false;

            for (var i = 0; i < remaining.Count; i++)
            {
                var candidate = remaining[i];
                var candidateStart = candidate.First();
                var candidateEnd = candidate.Last();

                // Four cases cover both ends of the candidate against both ends of the chain. The
                // shared vertex is dropped once, so it is not duplicated.
                if (AreClose(candidateStart, start))
                {
                    // Candidate start meets chain start. The candidate is reversed so the shared
                    // vertex comes last, then prepended without the chain's own first vertex. For
                    // example, chain A,B,C and candidate A,X,Y give Y,X,A,B,C.
                    var head = Enumerable.Reverse(candidate).ToList();
                    merged.RemoveAt(0);
                    head.AddRange(merged);
                    merged = head.ToList();
                    joined = true;
                }
                else if (AreClose(candidateStart, end))
                {
                    // Candidate start meets chain end. The candidate is appended without its first
                    // vertex, so chain A,B,C and candidate C,D,E give A,B,C,D,E.
                    var tail = candidate.ToList();
                    tail.RemoveAt(0);
                    merged.AddRange(tail);
                    joined = true;
                }
                else if (AreClose(candidateEnd, start))
                {
                    // Candidate end meets chain start: the candidate X,Y,A is placed in front of
                    // B,C, giving X,Y,A,B,C.
                    var head = candidate.ToList();
                    merged.RemoveAt(0);
                    head.AddRange(merged);
                    merged = head.ToList();
                    joined = true;
                }
                else if (AreClose(candidateEnd, end))
                {
                    // Candidate end meets chain end: the reversed candidate minus its shared first
                    // vertex is appended, so chain A,B,C and candidate E,D,C give A,B,C,D,E.
                    var tail = Enumerable.Reverse(candidate).ToList();
                    tail.RemoveAt(0);
                    merged.AddRange(tail);
                    joined = true;
                }

                // Breaking restarts the scan with the new chain ends, so the first matching
                // candidate in list order is always the one taken.
                if (joined)
                {
                    remaining.RemoveAt(i);
                    break;
                }
            }

            if (!joined)
            {
                await _dialogService.RenameAsync(DrawingResources.CouldNotMergePolylinesEndPointIssueMessage, DrawingResources.CouldNotMergePolylinesCaption);
                return;
            }
        }

        // lines no longer holds the first line, which supplied name, color and thickness, so each
        // check compares the rest against it.
        var sameName = lines.All(l => l.GetName() == name);
        var sameColor = lines.All(l => l.GetColor() == color);
        var sameThickness = lines.All(l => l.Width == thickness);
        // Any attribute that differs among the merged lines falls back to the default survey-line
        // name or the default polyline color or thickness.
        name = sameName ? name : _itemNamer.GetTypeName(ProjectItemType.SurveyLine);
        color = sameColor ? color : _defaultStyles.PolyLineColor;
        thickness = sameThickness ? thickness : _defaultStyles.PolyLineThickness;

        // A null or self-intersecting result from the merged vertices is reported with the same
        // end-point message, and nothing is changed.
        var path = GeometryExtensions4.MakeValidRing(merged);
        if (path == null || GeometryExtensions4.HasIntersections(path))
        {
            await _dialogService.RenameAsync(DrawingResources.CouldNotMergePolylinesEndPointIssueMessage, DrawingResources.CouldNotMergePolylinesCaption);
            return;
        }

        IStyledItem mergedLine;
        using (_observableList.DeferChanges())
        {
            // The new line gets the survey-line type order, the selected count as its layer and
            // the current event index. A null result throws before any original is removed.
            mergedLine = _itemFactory.CreateLineStyle(name, _itemNamer.GetTypeOrder(ProjectItemType.SurveyLine), _listSelection.GetSelectedCount(), _eventStreamProvider.GetIndex(), true, path, thickness, color, false, null, null);
            if (mergedLine == null)
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-1973156160));
            }

            // Every originally selected item is removed in the same deferred batch that creates
            // the replacement.
            _entityVisitor.Remove(nodes.Select(n => n.SelectedItem));
        }

        _itemCollection.AddRange(new IPropertyProvider[] { mergedLine });
    }

    /// <summary>
    /// Turns the selected lines into one closed boundary. A single line is closed directly, and
    /// several lines are joined by RouteBuilder. The new boundary copies the first line's
    /// attributes.
    /// </summary>
    public async Task ConvertToBoundaryAsync()
    {
        ResourceLoader.CreateReader().Log(ResourceLoader.GetResourceStream(), ",9e;s-RONo", new object[] { LogCategory2.Drawing, LogCategory2.Editing, LogCategory2.Shapes, StringResolver.ResolveString(-1973156568) });

        // Reads base items here rather than tree nodes, and keeps only those that are lines.
        var lines = _itemCollection.GetBaseItems().OfType<IStyledItem>().ToList();
        ItemSequence boundary;
        if (lines.Count == 1)
        {
            var points = lines[0].GetStyle();
            // Fewer than three vertices cannot enclose an area, so the command stops with its own
            // message.
            if (points.Count < 3)
            {
                await _dialogService.RenameAsync(DrawingResources.CouldNotExtractBoundaryInsufficientVertices, DrawingResources.CouldNotExtractBoundaryCaption);
                return;
            }

            boundary = ToBoundary(points);
        }
        else
        {
            boundary = RouteBuilder.BuildRoute(lines.Select(l => l.GetStyle()));
        }

        // A null boundary, from either path, means the lines could not be closed and is reported
        // without changes.
        if (boundary == null)
        {
            await _dialogService.RenameAsync(DrawingResources.CannotConvertToBoundary_Message, DrawingResources.CannotConvertToBoundary_Caption);
            return;
        }

        IStrokeStyleProvider created;
        using (_observableList.DeferChanges())
        {
            var source = lines[0];
            created = _itemFactory.CreateExtendedLineStyle(source.GetName(), source.GetOrder(), source.GetLayerId(), source.GetHeight(), true, boundary, source.Width, source.GetColor(), source.IsActive(), false, source.GetFontColor(), source.GetAnnotationSize());
            // The originals are removed only when the factory returned a boundary, so a failed
            // creation leaves the selection untouched.
            if (created != null)
            {
                foreach (var line in lines)
                {
                    _entityVisitor.Remove(line);
                }
            }
        }

        if (created != null)
        {
            _itemCollection.AddRange(new IPropertyProvider[] { created });
        }
    }

    /// <summary>
    /// Merges the selected points and point symbols into a single point set made of their distinct
    /// positions.
    /// </summary>
    public Task ApplyAsync()
    {
        var points = _itemCollection.GetBaseItems().OfType<PointElement>().ToList();
        var symbols = _itemCollection.GetItems().Where(n => n.SelectedItem is IPointSymbol).ToList();

        // A symbol node counts its children, or counts 1 when it has none. For example, one point
        // plus one childless symbol gives 2, which is enough to merge; a lone point gives 1, and
        // the command returns without changes.
        if (points.Count + symbols.Sum(n => n.GetItems()?.Count ?? 1) < 2)
        {
            return Task.CompletedTask;
        }

        IPointSymbol merged;
        using (_observableList.DeferChanges())
        {
            // A hash set keeps each identical location once, however many source items share it.
            var positions = new HashSet<Vector32>();
            foreach (var point in points)
            {
                if (!positions.Contains(point.GetLocation()))
                {
                    positions.Add(point.GetLocation());
                }

                _entityVisitor.Remove(point);
            }

            foreach (var node in symbols)
            {
                var symbol = (IPointSymbol)node.SelectedItem;
                // A symbol node without children gives all of its layer positions and is removed.
                // A node with children gives only those children's positions, and the symbol is
                // kept with its segments rewritten to those children.
                if (node.GetItems() == null)
                {
                    foreach (var position in symbol.GetLayers())
                    {
                        if (!positions.Contains(position))
                        {
                            positions.Add(position);
                        }
                    }

                    _entityVisitor.Remove(symbol);
                }
                else
                {
                    foreach (IPlottedItem feature in node.GetItems())
                    {
                        if (!positions.Contains(feature.GetGeometry()))
                        {
                            positions.Add(feature.GetGeometry());
                        }
                    }

                    _styleWriter.SetPolylineSegments(symbol, node.GetItems().OfType<IPlottedItem>());
                }
            }

            string name;
            int? order;
            PointSymbolShape shape;
            Color color;
            PointSymbolSize size;
            int layerIndex;

            // The base items are read again after the removals above. If exactly one point symbol
            // is still listed, the new set copies its name, order, shape, color, size and layer.
            var remainingSymbols = _itemCollection.GetBaseItems().OfType<IPointSymbol>().ToList();
            if (remainingSymbols.Count == 1)
            {
                var source = remainingSymbols[0];
                name = source.GetName();
                order = source.GetOrder();
                shape = source.GetShape();
                color = source.GetColor();
                size = source.GetSize();
                layerIndex = source.GetLayerId();
            }
            else
            {
                // Otherwise each attribute is kept only when every selected point and symbol
                // agrees on it. For example, two points with the same name but different colors
                // keep that name and take the default point color.
                var selectedSymbols = symbols.Select(n => n.SelectedItem as IPointSymbol).ToList();
                var names = new HashSet<string>();
                var orders = new HashSet<int?>();
                var shapes = new HashSet<PointSymbolShape>();
                var colors = new HashSet<Color>();
                var sizes = new HashSet<PointSymbolSize>();

                foreach (var point in points)
                {
                    names.Add(point.GetName());
                    orders.Add(point.GetOrder());
                    shapes.Add(point.GetSymbolShape());
                    colors.Add(point.GetSymbolColor());
                    sizes.Add(point.GetSymbolSize());
                }

                foreach (var symbol in selectedSymbols)
                {
                    names.Add(symbol.GetName());
                    orders.Add(symbol.GetOrder());
                    shapes.Add(symbol.GetShape());
                    colors.Add(symbol.GetColor());
                    sizes.Add(symbol.GetSize());
                }

                name = names.Count == 1 ? names.First() : _itemNamer.GetTypeName(ProjectItemType.Multipoint);
                order = orders.Count == 1 ? orders.First() : _itemNamer.GetTypeOrder(ProjectItemType.Multipoint);
                shape = shapes.Count == 1 ? shapes.First() : _defaultStyles.PointSymbolShape;
                color = colors.Count == 1 ? colors.First() : _defaultStyles.PointSymbolColor;
                size = sizes.Count == 1 ? sizes.First() : _defaultStyles.PointSymbolSize;
                // With mixed sources, the layer comes from the selected count, as in the polyline
                // merge.
                layerIndex = _listSelection.GetSelectedCount();
            }

            // The point set is created inside the deferred batch, and it is added to the item
            // collection only after the batch closes.
            merged = _itemFactory.CreatePointSet(name, order, layerIndex, _eventStreamProvider.GetIndex(), true, shape, size, color, false, false, false, positions, null, null);
        }

        _itemCollection.AddRange(new IPropertyProvider[] { merged });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Endpoints count as touching when they are strictly less than 0.001 apart, measured by
    /// GeometryHelper.Distance in the geometry's own units.
    /// </summary>
    private static bool AreClose(Vector32 first, Vector32 second)
    {
        return GeometryHelper.Distance(first, second) < 0.001;
    }

    /// <summary>
    /// Returns a closed ring built from a line, or null when the line has fewer than three vertices
    /// or cannot be closed without crossing itself.
    /// </summary>
    private ItemSequence ToBoundary(ItemList line)
    {
        if (line.Count < 3)
        {
            return null;
        }

        // If the first and last vertices already match in 2D, the line is closed already. The
        // duplicate closing vertex is dropped before the ring is built.
        if (GeometryHelper.To2D(line.First()) == GeometryHelper.To2D(line.Last()))
        {
            var points = line.ToList();
            points.RemoveAt(points.Count - 1);
            return GeometryExtensions5.BuildRing(points);
        }

        // Otherwise the segment from first to last vertex would close the ring. If it crosses any
        // existing edge in 2D, no boundary is made.
        var closingSegment = GeometryExtensions3.ProjectTo2D(new LineSegment(line.First(), line.Last()));
        foreach (LineSegment edge in GeometryExtensions4.GetEdges(line))
        {
            if (GeometryExtensions3.IntersectsWith(closingSegment, GeometryExtensions3.ProjectTo2D(edge), false))
            {
                return null;
            }
        }

        return GeometryExtensions5.BuildRing(line);
    }

    /// <summary>
    /// Runs the line action on every selected line and then the boundary action on every selected
    /// boundary, in one deferred batch. With neither selected, nothing runs.
    /// </summary>
    private void ForEachSelectedShape(Action<IStyledItem> lineAction, Action<IStrokeStyleProvider> boundaryAction)
    {
        var nodes = _itemCollection.GetItems();
        IList<IStyledItem> lines = nodes.Where(n => n.SelectedItem is IStyledItem).Select(n => (IStyledItem)n.SelectedItem).ToList();
        IList<IStrokeStyleProvider> boundaries = nodes.Where(n => n.SelectedItem is IStrokeStyleProvider).Select(n => (IStrokeStyleProvider)n.SelectedItem).ToList();

        if (boundaries.Any() || lines.Any())
        {
            using (_observableList.DeferChanges())
            {
                foreach (var line in lines)
                {
                    lineAction(line);
                }

                foreach (var boundary in boundaries)
                {
                    boundaryAction(boundary);
                }
            }
        }
    }

    /// <summary>
    /// Supplies the 3D scheduling pair, ScheduleReportTask for lines and ScheduleTask for
    /// boundaries, both with the same tolerance.
    /// </summary>
    private Task SimplifyIn3DAsync(double tolerance)
    {
        return ProcessSelectionAsync(
            (line, progress) => DelayedOperations.ScheduleReportTask(line, tolerance, null, progress),
            (boundary, progress) => DelayedOperations.ScheduleTask(boundary, tolerance, null, progress));
    }

    /// <summary>
    /// Supplies the 2D scheduling pair, the Alt variants of the same calls, with the same
    /// tolerance.
    /// </summary>
    private Task SimplifyIn2DAsync(double tolerance)
    {
        return ProcessSelectionAsync(
            (line, progress) => DelayedOperations.ScheduleReportAltTask(line, tolerance, null, progress),
            (boundary, progress) => DelayedOperations.ScheduleAltTask(boundary, tolerance, null, progress));
    }

    /// <summary>
    /// Simplifies each selected line and then each boundary one at a time. Each result is written
    /// back as soon as it is ready. Overall progress is reported to a dialog.
    /// </summary>
    private async Task ProcessSelectionAsync(Func<ItemList, Func<double, Task>, Task<ItemList>> processLine, Func<ItemSequence, Func<double, Task>, Task<ItemSequence>> processBoundary)
    {
        var nodes = _itemCollection.GetItems();
        IList<IStyledItem> lines = nodes.Where(n => n.SelectedItem is IStyledItem).Select(n => (IStyledItem)n.SelectedItem).ToList();
        IList<IStrokeStyleProvider> boundaries = nodes.Where(n => n.SelectedItem is IStrokeStyleProvider).Select(n => (IStrokeStyleProvider)n.SelectedItem).ToList();

        if (!lines.Any() && !boundaries.Any())
        {
            return;
        }

        using (_observableList.DeferChanges())
        {
            // The progress dialog is opened inside the deferred scope, so all geometry written
            // during the run reaches listeners as one batch.
            using (var progress = await _progressDialogService.LoadAdditionalContent(StringResources.CalculatingDots, StringResources.CancelingDots))
            {
                // Cancellation from any item ends the run without a message. Items already written
                // keep their simplified geometry.
                try
                {
                    // Each item gets an equal share of the progress bar. For example, three lines
                    // and one boundary give a step of 0.25, and the second line reporting 0.5
                    // shows 0.25 + 0.5 × 0.25 = 0.375.
                    double total = lines.Count + boundaries.Count;
                    var step = 1d / total;
                    var index = 0;

                    foreach (var line in lines)
                    {
                        // start is captured per iteration, so the progress callback uses this
                        // item's offset even though index keeps changing.
                        var start = index * step;
                        var result = await processLine(line.GetStyle(), p => progress.OnStartAsync().Invoke(start + p * step));
                        _styleWriter.SetLineGeometry(line, result);
                        index++;
                    }

                    foreach (var boundary in boundaries)
                    {
                        var start = index * step;
                        var result = await processBoundary(boundary.GetStrokeStyle(), p => progress.OnStartAsync().Invoke(start + p * step));
                        _styleWriter.SetCircleGeometry(boundary, result);
                        index++;
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }
    }

    private void DrapePoint(IMeasurementSource surface, PointElement point)
    {
        // Only X and Y of the stored location are used; the surface returns the full coordinate
        // that replaces it.
        var projected = surface.GetCoordinateWithValue(point.GetLocation().X, point.GetLocation().Y);
        _styleWriter.SetGeometry(point, projected);
    }

    private void DrapeLine(IMeasurementSource surface, IStyledItem line)
    {
        var points = line.GetStyle().Select(p => surface.GetCoordinateWithValue(p.X, p.Y));
        // The draped vertices pass through MakeValidRing before they become the line's geometry,
        // as in the polyline merge.
        _styleWriter.SetLineGeometry(line, GeometryExtensions4.MakeValidRing(points));
    }

    private void DrapeBoundary(IMeasurementSource surface, IStrokeStyleProvider boundary)
    {
        var points = boundary.GetStrokeStyle().Select(p => surface.GetCoordinateWithValue(p.X, p.Y));
        // Boundary vertices are draped and rewrapped into a ring with WrapRing.
        _styleWriter.SetCircleGeometry(boundary, GeometryExtensions5.WrapRing(points));
    }

    private void DrapeSymbol(IMeasurementSource surface, IPointSymbol symbol, IReadOnlyCollection<IPlottedItem> features)
    {
        // Uses the node's child features when given and the symbol's own features otherwise.
        // positions follows the same order as items, one entry per feature.
        var items = (features ?? symbol.GetFeatures()).ToList();
        var positions = items.Select(f => surface.GetCoordinateWithValue(f.GetGeometry().X, f.GetGeometry().Y)).ToList();
        _styleWriter.SetPolylineItems(symbol, items, positions);
    }

    private void ResampleLine(IMeasurementSource surface, IStyledItem line, double spacing)
    {
        // Hands the vertex list, the spacing and the surface's ComputeRangeValue delegate to the
        // interpolator. The returned list replaces the line's geometry.
        var points = Interpolator.ResampleLine(line.GetStyle(), spacing, surface.ComputeRangeValue);
        _styleWriter.SetLineGeometry(line, points);
    }

    private void ResampleBoundary(IMeasurementSource surface, IStrokeStyleProvider boundary, double spacing)
    {
        // Same as the line case but through the ring variant, and the result is written as
        // boundary geometry.
        var points = Interpolator.ResampleRing(boundary.GetStrokeStyle(), spacing, surface.ComputeRangeValue);
        _styleWriter.SetCircleGeometry(boundary, points);
    }

    private void FilletLine(IMeasurementSource surface, IStyledItem line, double distance, double tolerance)
    {
        // The fillet distance and tolerance pass through unchanged, and the result replaces the
        // line's geometry.
        var points = Interpolator.FilletLine(line.GetStyle(), distance, tolerance, surface.ComputeRangeValue);
        _styleWriter.SetLineGeometry(line, points);
    }

    private void FilletBoundary(IMeasurementSource surface, IStrokeStyleProvider boundary, double distance, double tolerance)
    {
        // Ring variant of the fillet, written back as boundary geometry.
        var points = Interpolator.FilletRing(boundary.GetStrokeStyle(), distance, tolerance, surface.ComputeRangeValue);
        _styleWriter.SetCircleGeometry(boundary, points);
    }

    private void OffsetLine(IMeasurementSource surface, IStyledItem line, double tolerance, double distance)
    {
        // Tolerance comes before the surface delegate and the distance; the two trailing arguments
        // are passed as null.
        var points = Interpolator.OffsetLine(line.GetStyle(), tolerance, surface.ComputeRangeValue, distance, null, null);
        _styleWriter.SetLineGeometry(line, points);
    }

    private void OffsetBoundary(IMeasurementSource surface, IStrokeStyleProvider boundary, double tolerance, double distance)
    {
        // Ring variant of the offset with the same argument layout, written back as boundary
        // geometry.
        var points = Interpolator.OffsetRing(boundary.GetStrokeStyle(), tolerance, surface.ComputeRangeValue, distance, null, null);
        _styleWriter.SetCircleGeometry(boundary, points);
    }
}
