/*
 * Turns scattered points, breakline segments, an outer ring and hole rings into a triangulated
 * surface. Every BuildShape overload sends its input through PrepareCollections. That step merges
 * points sharing an XY key rounded to four decimals, drops holes that are invalid or lie outside
 * the outline, and collects ring edges and segments into one edge map keyed by 2D endpoints. It
 * then prunes edges that overlap along a line or intersect. The cleaned points, edges and holes
 * fill a SurveyPlan, which the shared ISurfaceBuilder turns into a ColumnSet whose flat indices
 * become a topology. The Vector32 overloads map that topology back to the 3D input points to form
 * a mesh, the 2D overloads wrap it directly, and a null at any stage is returned as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ContourBuilder
{
    /// <summary>
    /// A single builder instance serves every call through GetSurfaceBuilder; nothing here resets
    /// or replaces it between builds.
    /// </summary>
    private static readonly ISurfaceBuilder surfaceBuilder = new SurfaceExtractor();

    private static ISurfaceBuilder GetSurfaceBuilder()
    {
        return surfaceBuilder;
    }

    /// <summary>
    /// Outline-only build: with no loose points, no segments and no holes, the surface vertices
    /// come from the outline ring alone after duplicate removal.
    /// </summary>
    public static Surface2 BuildShape(ItemSequence outline)
    {
        List<Vector32> points = new List<Vector32>();
        List<LineSegment> segments = new List<LineSegment>();
        return BuildSurface(PrepareCollections(points, segments, outline, new List<ItemSequence>()));
    }

    /// <summary>
    /// Only holes is defaulted here; points and segments are enumerated by PrepareCollections
    /// exactly as given.
    /// </summary>
    public static Surface2 BuildShape(IEnumerable<Vector32> points, IReadOnlyList<LineSegment> segments, ItemSequence outline, IReadOnlyList<ItemSequence> holes)
    {
        if (holes == null)
        {
            holes = new List<ItemSequence>();
        }
        return BuildSurface(PrepareCollections(points, segments, outline, holes));
    }

    /// <summary>
    /// Points-only build: with no outline there are no ring edges, and with no segments the edge
    /// map stays empty, so RemoveOverlappingEdges returns it unchanged.
    /// </summary>
    public static Surface2 BuildShape(IEnumerable<Vector32> points)
    {
        SurveyCollections collections = PrepareCollections(points, new List<LineSegment>(), null, new List<ItemSequence>());
        return BuildSurface(collections);
    }

    /// <summary>
    /// 2D outline-only variant: PreparePlan lifts the ring to Z = 0 for cleaning, and the result
    /// wraps the raw topology without mapping vertices back to 3D points.
    /// </summary>
    public static IProjectCollections BuildShape(ReadOnlyPointList outline)
    {
        SurveyPlan plan = PreparePlan(null, null, outline, null);
        ColumnSet columns = GetSurfaceBuilder().Build(plan);
        // When Build returns null, CreateFromFlatIndices is skipped and the caller receives null.
        ListPair topology = columns != null ? MeshExtensions.CreateFromFlatIndices(columns.GetItems(), columns.GetIndices()) : null;
        if (topology == null)
        {
            return null;
        }
        return ProjectSnapshot.Create(topology);
    }

    /// <summary>
    /// 2D variant with all inputs; PreparePlan turns null points, segments or holes into empty
    /// lists. The build-and-wrap sequence matches the outline-only 2D overload.
    /// </summary>
    public static IProjectCollections BuildShape(IReadOnlyList<Point2D> points, IReadOnlyList<PointPair2> segments, ReadOnlyPointList outline, IReadOnlyList<ReadOnlyPointList> holes)
    {
        SurveyPlan plan = PreparePlan(points, segments, outline, holes);
        ColumnSet columns = GetSurfaceBuilder().Build(plan);
        ListPair topology = columns != null ? MeshExtensions.CreateFromFlatIndices(columns.GetItems(), columns.GetIndices()) : null;
        if (topology == null)
        {
            return null;
        }
        return ProjectSnapshot.Create(topology);
    }

    /// <summary>
    /// Projects the cleaned 3D collections to 2D for the builder, then uses pointsByKey to lift
    /// each 2D vertex of the returned topology back to its 3D point, so Z values survive the 2D
    /// triangulation.
    /// </summary>
    private static Surface2 BuildSurface(SurveyCollections collections)
    {
        IReadOnlyCollection<Vector32> points = collections.GetFirstItems();
        // ToDictionary throws on a repeated key, so this step needs the cleaned points to have
        // distinct ToPoint2D values.
        Dictionary<Point2D, Vector32> pointsByKey = points.ToDictionary(p => GeometryHelper.ToPoint2D(p), p => p);
        SurveyPlan plan = new SurveyPlan();
        plan.AddRoutes(pointsByKey.Keys);
        plan.AddWaypoints(collections.GetSecondItems().Select(s => GeometryExtensions3.ProjectTo2D(s)));
        // Only holes go in as markers; the outline is present through its vertices among the
        // routes and its edges among the waypoints.
        plan.AddMarkers(collections.GetThirdItems().Select(r => GeometryExtensions5.ToPolygon(r)));
        ColumnSet columns = GetSurfaceBuilder().Build(plan);
        ListPair topology = columns != null ? MeshExtensions.CreateFromFlatIndices(columns.GetItems(), columns.GetIndices()) : null;
        if (topology == null)
        {
            return null;
        }
        IndexedMesh mesh = MeshExtensions.BuildMeshFromTopology(topology, pointsByKey);
        if (mesh == null)
        {
            return null;
        }
        return TriangulationMesh.Create(mesh);
    }

    /// <summary>
    /// Lifts 2D input to Z = 0 so the 3D cleaning in PrepareCollections can be reused, then
    /// projects the cleaned collections back to 2D. Because every Z is equal, AddPoint never swaps
    /// a point for a lower one. The first point added under each rounded key therefore wins:
    /// outline, then holes, then loose points, then segment ends.
    /// </summary>
    private static SurveyPlan PreparePlan(IReadOnlyList<Point2D> points, IReadOnlyList<PointPair2> segments, ReadOnlyPointList outline, IReadOnlyList<ReadOnlyPointList> holes)
    {
        if (points == null)
        {
            points = new List<Point2D>();
        }
        if (segments == null)
        {
            segments = new List<PointPair2>();
        }
        if (holes == null)
        {
            holes = new List<ReadOnlyPointList>();
        }
        List<Vector32> points3D = points.Select(p => GeometryHelper.ToVector(p, 0.0)).ToList();
        List<LineSegment> segments3D = segments.Select(s => new LineSegment(GeometryHelper.ToVector(s.Start, 0.0), GeometryHelper.ToVector(s.End, 0.0))).ToList();
        // A null outline stays null, so PrepareCollections skips ring points, ring edges and the
        // containment test for holes.
        ItemSequence outline3D = outline == null ? null : GeometryExtensions5.BuildRing(outline.Select(p => GeometryHelper.ToVector(p, 0.0)));
        List<ItemSequence> holes3D = holes.Select(h => GeometryExtensions5.BuildRing(h.Select(p => GeometryHelper.ToVector(p, 0.0)))).ToList();
        SurveyCollections cleaned = PrepareCollections(points3D, segments3D, outline3D, holes3D);
        List<Point2D> cleanedPoints = cleaned.GetFirstItems().Select(p => GeometryHelper.ToPoint2D(p)).ToList();
        List<PointPair2> cleanedSegments = cleaned.GetSecondItems().Select(s => GeometryExtensions3.ProjectTo2D(s)).ToList();
        List<ReadOnlyPointList> cleanedHoles = cleaned.GetThirdItems().Select(r => GeometryExtensions5.ToPolygon(r)).ToList();
        SurveyPlan plan = new SurveyPlan();
        plan.AddRoutes(cleanedPoints);
        plan.AddWaypoints(cleanedSegments);
        plan.AddMarkers(cleanedHoles);
        return plan;
    }

    /// <summary>
    /// Insertion order matters. Ring points go in first with the ring flag set, so AddPoint never
    /// replaces them, while loose points and segment ends can only replace earlier non-ring points
    /// of lower priority. A segment becomes an edge only if both endpoints are the exact points
    /// kept under their keys, so a segment whose endpoint lost out is dropped. Each edge value
    /// pairs the 3D segment with a flag that is true for outline and hole edges, and both pruning
    /// passes read that flag to decide what may be removed.
    /// </summary>
    private static SurveyCollections PrepareCollections(IEnumerable<Vector32> points, IReadOnlyList<LineSegment> segments, ItemSequence outline, IReadOnlyList<ItemSequence> holes)
    {
        IDictionary<Point2D, Tuple<Vector32, bool>> pointsByKey = new Dictionary<Point2D, Tuple<Vector32, bool>>();
        if (outline != null)
        {
            // The reassignment means that a null from RemoveDuplicatePoints is treated as no
            // outline at all, for hole filtering and ring edges as well.
            outline = RemoveDuplicatePoints(outline);
            if (outline != null)
            {
                // The HashSet removes exactly equal vertices; near-equal ones collapse in AddPoint
                // by rounded key.
                foreach (Vector32 point in new HashSet<Vector32>(outline))
                {
                    AddPoint(pointsByKey, point, true);
                }
            }
        }
        // Holes are filtered after outline cleaning because the containment test uses the cleaned
        // outline.
        holes = FilterHoles(outline, holes);
        foreach (ItemSequence hole in holes)
        {
            foreach (Vector32 point in hole)
            {
                AddPoint(pointsByKey, point, true);
            }
        }
        foreach (Vector32 point in points)
        {
            AddPoint(pointsByKey, point, false);
        }
        foreach (LineSegment segment in segments)
        {
            AddPoint(pointsByKey, segment.start, false);
            AddPoint(pointsByKey, segment.end, false);
        }
        // Ring edges are inserted before segments. A segment with the same 2D key as a ring edge
        // is therefore skipped, and the ring version, flagged true, is kept.
        IDictionary<PointPair2, Tuple<LineSegment, bool>> edges = new Dictionary<PointPair2, Tuple<LineSegment, bool>>();
        if (outline != null)
        {
            AddRingEdges(edges, outline);
        }
        foreach (ItemSequence hole in holes)
        {
            AddRingEdges(edges, hole);
        }
        // Degenerate segments are removed before orienting, so no edge with equal 2D endpoints
        // enters the map.
        foreach (LineSegment segment in Orient(RemoveDegenerate(segments)))
        {
            PointPair2 key = GeometryExtensions3.ProjectTo2D(segment);
            if (!edges.ContainsKey(key) && IsRetained(pointsByKey, segment.start) && IsRetained(pointsByKey, segment.end))
            {
                edges.Add(key, new Tuple<LineSegment, bool>(segment, false));
            }
        }
        // Collinear overlaps are removed first, then the spatial pass removes edges that still
        // intersect; both passes favour ring edges over unflagged ones where the rules allow.
        edges = RemoveCollinearOverlaps(edges);
        edges = RemoveOverlappingEdges(edges);
        SurveyCollections result = new SurveyCollections();
        result.AddFirstItems(pointsByKey.Values.Select(z => z.Item1));
        result.AddSecondItems(edges.Select(e => e.Value.Item1));
        result.AddThirdItems(holes);
        return result;
    }

    /// <summary>
    /// Walks consecutive vertex pairs and, where both round to the same XY key, drops the one with
    /// higher Z (the later one on a tie). Stepping i back compares the survivor with its new
    /// neighbour. Example: vertices (0, 0, 5), (0.00001, 0, 3), (1, 0, 0) give keys (0, 0), (0, 0),
    /// (1, 0); the first is removed, leaving (0.00001, 0, 3) and (1, 0, 0). The wraparound check
    /// then merges the last and first vertices the same way, once.
    /// </summary>
    private static ItemSequence RemoveDuplicatePoints(ItemSequence ring)
    {
        List<Vector32> list = ring.ToList();
        for (int i = 0; i < list.Count - 1; i++)
        {
            if (RoundToKey(list[i]) != RoundToKey(list[i + 1]))
            {
                continue;
            }
            if (list[i].Z > list[i + 1].Z)
            {
                list.RemoveAt(i);
            }
            else
            {
                list.RemoveAt(i + 1);
            }
            i--;
        }
        if (RoundToKey(list[list.Count - 1]) == RoundToKey(list[0]))
        {
            if (list[list.Count - 1].Z > list[0].Z)
            {
                list.RemoveAt(list.Count - 1);
            }
            else
            {
                list.RemoveAt(0);
            }
        }
        return GeometryExtensions5.BuildRing(list);
    }

    /// <summary>
    /// Each hole is de-duplicated and kept only if IsValidRing accepts it. When an outline exists,
    /// a hole is also kept only if every vertex lies inside the outline polygon according to
    /// ContainsPoint.
    /// </summary>
    private static List<ItemSequence> FilterHoles(ItemSequence outline, IReadOnlyList<ItemSequence> holes)
    {
        IEnumerable<ItemSequence> simplified = holes.Select(h => RemoveDuplicatePoints(h));
        List<ItemSequence> result = simplified.Where(h => IsValidRing(h)).ToList();
        if (outline != null)
        {
            ReadOnlyPointList ring = GeometryExtensions5.ToPolygon(outline);
            result = result.Where(h => h.All(p => GeometryExtensions5.ContainsPoint(ring, GeometryHelper.ToPoint2D(p)))).ToList();
        }
        return result;
    }

    /// <summary>
    /// Rejects a null ring, a ring that GeometryExtensions5.IsSimple refuses, and a ring for which
    /// IsTriangle holds.
    /// </summary>
    private static bool IsValidRing(ItemSequence ring)
    {
        if (ring == null)
        {
            return false;
        }
        if (!GeometryExtensions5.IsSimple(ring))
        {
            return false;
        }
        return !IsTriangle(ring);
    }

    /// <summary>
    /// Greedy pass over a uniform grid: each edge is compared with the edges already placed in the
    /// cells it touches, and on intersecting one it either displaces that edge or is dropped
    /// itself. The result is whatever remains in the grid, so the outcome depends on the order in
    /// which the dictionary enumerates its keys.
    /// </summary>
    private static IDictionary<PointPair2, Tuple<LineSegment, bool>> RemoveOverlappingEdges(IDictionary<PointPair2, Tuple<LineSegment, bool>> edges)
    {
        // Loose points alone give no edges, and no edges give no bounds to size the grid from.
        if (edges.Count == 0)
        {
            return edges;
        }
        Rectangle2[] source = edges.Keys.Select(e => GeometryExtensions4.ToSegmentGeometry(e)).ToArray();
        Rectangle2 bounds = GeometryExtensions.UnionAll(source);
        double size = Math.Max(bounds.GetWidth(), bounds.GetHeight());
        // Cell size example: bounds of 100 by 50 with 25 edges give size 100 and dist = 3 * 100 /
        // 5 = 60, roughly sqrt(count) / 3 cells per side.
        double dist = 3.0 * (size / Math.Sqrt(edges.Count));
        NodeIndex<HashSet<PointPair2>> index = new NodeIndex<HashSet<PointPair2>>(dist);
        foreach (PointPair2 edge in edges.Keys)
        {
            IReadOnlyList<VersionTriple> cells = FindCells(edge, index, dist);
            HashSet<PointPair2> nearby = new HashSet<PointPair2>();
            foreach (VersionTriple cell in cells)
            {
                foreach (PointPair2 other in index.GetInstance(cell))
                {
                    if (!nearby.Contains(other))
                    {
                        nearby.Add(other);
                    }
                }
            }
            bool keep = true;
            List<PointPair2> replaced = new List<PointPair2>();
            foreach (PointPair2 other in nearby)
            {
                if (!GeometryExtensions3.IntersectsWith(edge, other, false))
                {
                    continue;
                }
                // Conflict rule. If the new edge is longer, it replaces an unflagged placed edge
                // but is dropped against a ring edge. If it is not longer, it is dropped when
                // unflagged and otherwise replaces the placed edge. A drop ends the scan through
                // the break.
                if (edge.Length() > other.Length())
                {
                    if (!edges[other].Item2)
                    {
                        replaced.Add(other);
                        continue;
                    }
                    keep = false;
                }
                else if (!edges[edge].Item2)
                {
                    keep = false;
                }
                else
                {
                    replaced.Add(other);
                    continue;
                }
                break;
            }
            // A dropped edge leaves the grid unchanged, including any edges it had queued for
            // replacement.
            if (!keep)
            {
                continue;
            }
            // Replaced edges are removed from every cell they span, found with the same FindCells
            // lookup used when they were placed.
            foreach (PointPair2 other in replaced)
            {
                IReadOnlyList<VersionTriple> otherCells = FindCells(other, index, dist);
                foreach (VersionTriple cell in otherCells)
                {
                    HashSet<PointPair2> content = index.GetInstance(cell);
                    if (content.Contains(other))
                    {
                        content.Remove(other);
                    }
                }
            }
            foreach (VersionTriple cell in cells)
            {
                index.GetInstance(cell).Add(edge);
            }
        }
        // An edge spanning several cells appears in each of them, hence Distinct. Values are
        // looked up in the input map so ring flags carry through.
        return index.GetKeys().SelectMany(cell => index.GetInstance(cell)).Distinct().
            ToDictionary(e => e, e => edges[e]);
    }

    /// <summary>
    /// Maps an edge to index cells. Each candidate from TileGrid.FilterCellsInside is registered if
    /// new. A candidate holding an instance is used directly; otherwise the registered cells that
    /// are its 2D ancestors and whose relation the edge crosses are used. Because registration
    /// happens here, every call can grow the index.
    /// </summary>
    private static IReadOnlyList<VersionTriple> FindCells(PointPair2 edge, NodeIndex<HashSet<PointPair2>> index, double cellSize)
    {
        IReadOnlyList<VersionTriple> candidates = TileGrid.FilterCellsInside(edge, cellSize);
        List<VersionTriple> cells = new List<VersionTriple>();
        foreach (VersionTriple candidate in candidates)
        {
            if (!index.IsRegistered(candidate))
            {
                index.Register(candidate);
            }
            if (index.ContainsInstance(candidate))
            {
                cells.Add(candidate);
                continue;
            }
            cells.AddRange(index.GetKeys().Where(cell => TileGrid.IsAncestorOf2D(cell, candidate) && GeometryExtensions.IntersectsRay2D(index.GetRelation(cell), edge)));
        }
        return cells;
    }

    /// <summary>
    /// Drops one segment from each pair whose 2D projections cross strictly inside both and share
    /// no endpoint, keeping the one that is lower at the crossing. Z is interpolated by the
    /// distance ratio from each start: a segment rising from Z 0 to 10, crossed at its midpoint,
    /// gives 5 and loses to a flat segment at Z 2. On equal Z the earlier segment is dropped.
    /// </summary>
    private static IList<LineSegment> RemoveCrossingSegments(IReadOnlyList<LineSegment> segments)
    {
        IList<Tuple<PointPair2, LineSegment>> pairs = segments.Select(s => new Tuple<PointPair2, LineSegment>(new PointPair2(GeometryHelper.ToPoint2D(s.start), GeometryHelper.ToPoint2D(s.end)), s)).
            ToList();
        IList<bool> keep = pairs.Select(p => true).ToList();
        for (int i = 0; i < pairs.Count; i++)
        {
            if (!keep[i])
            {
                continue;
            }
            PointPair2 first = pairs[i].Item1;
            LineSegment firstSegment = pairs[i].Item2;
            for (int j = i + 1; j < pairs.Count; j++)
            {
                if (!keep[j])
                {
                    continue;
                }
                PointPair2 second = pairs[j].Item1;
                LineSegment secondSegment = pairs[j].Item2;
                Point2D? crossing = GeometryExtensions3.FindLineIntersection(first, second);
                if (crossing.HasValue && first.Start != second.Start && first.Start != second.End && first.End != second.Start && first.End != second.End)
                {
                    double firstRatio = GeometryHelper.Distance(first.Start, crossing.Value) / first.Length();
                    double secondRatio = GeometryHelper.Distance(second.Start, crossing.Value) / second.Length();
                    if (firstRatio > 0.0 && firstRatio < 1.0 && secondRatio > 0.0 && secondRatio < 1.0)
                    {
                        double firstEndRatio = GeometryHelper.Distance(first.End, crossing.Value) / first.Length();
                        double secondEndRatio = GeometryHelper.Distance(second.End, crossing.Value) / second.Length();
                        if (firstEndRatio > 0.0 && firstEndRatio < 1.0 && secondEndRatio > 0.0 && secondEndRatio < 1.0)
                        {
                            double firstZ = firstSegment.start.Z + (firstSegment.end.Z - firstSegment.start.Z) * firstRatio;
                            double secondZ = secondSegment.start.Z + (secondSegment.end.Z - secondSegment.start.Z) * secondRatio;
                            if (firstZ < secondZ)
                            {
                                keep[j] = false;
                                continue;
                            }
                            keep[i] = false;
                            break;
                        }
                    }
                }
            }
        }
        IList<LineSegment> result = new List<LineSegment>();
        for (int k = 0; k < pairs.Count; k++)
        {
            if (keep[k])
            {
                result.Add(pairs[k].Item2);
            }
        }
        return result;
    }

    /// <summary>
    /// Ring edges are oriented like segments so their keys are independent of ring winding; a key
    /// already present keeps its first entry, so an edge shared by two rings is added once.
    /// </summary>
    private static void AddRingEdges(IDictionary<PointPair2, Tuple<LineSegment, bool>> edges, ItemSequence ring)
    {
        foreach (LineSegment segment in Orient(GeometryExtensions5.GetEdges(ring)))
        {
            PointPair2 key = GeometryExtensions3.ProjectTo2D(segment);
            if (edges.ContainsKey(key))
            {
                continue;
            }
            edges.Add(key, new Tuple<LineSegment, bool>(segment, true));
        }
    }

    /// <summary>
    /// Groups edges by rounded unit direction, using keys already oriented by Orient. Groups of one
    /// pass through unchanged; larger groups go to FilterOverlappingOnLine, where only unflagged
    /// edges may be removed.
    /// </summary>
    private static IDictionary<PointPair2, Tuple<LineSegment, bool>> RemoveCollinearOverlaps(IDictionary<PointPair2, Tuple<LineSegment, bool>> edges)
    {
        IReadOnlyList<PointPair2> keys = edges.Keys.ToList();
        IReadOnlyList<Vector2D> directions = GetDirections(keys);
        IDictionary<Vector2D, List<PointPair2>> groups = new Dictionary<Vector2D, List<PointPair2>>();
        for (int i = 0; i < edges.Count; i++)
        {
            Vector2D direction = directions[i];
            PointPair2 edge = keys[i];
            if (groups.ContainsKey(direction))
            {
                groups[direction].Add(edge);
                continue;
            }
            List<PointPair2> group = new List<PointPair2>();
            group.Add(edge);
            groups.Add(direction, group);
        }
        Func<PointPair2, bool> isUnmarked = edge => !edges[edge].Item2;
        IDictionary<PointPair2, Tuple<LineSegment, bool>> result = new Dictionary<PointPair2, Tuple<LineSegment, bool>>();
        foreach (KeyValuePair<Vector2D, List<PointPair2>> entry in groups)
        {
            List<PointPair2> value = entry.Value;
            if (value.Count > 1)
            {
                foreach (PointPair2 edge in FilterOverlappingOnLine(value, isUnmarked))
                {
                    result.Add(edge, edges[edge]);
                }
            }
            else if (value.Count == 1)
            {
                PointPair2 single = value[0];
                result.Add(single, edges[single]);
            }
        }
        return result;
    }

    /// <summary>
    /// Within one direction group, edges are bucketed by the rounded distance of their start from
    /// the line through the first edge. Each pair in a bucket is then placed on a 1D axis measured
    /// from the first edge's start, and overlapping intervals trigger a removal.
    /// </summary>
    private static IEnumerable<PointPair2> FilterOverlappingOnLine(IList<PointPair2> edges, Func<PointPair2, bool> canRemove)
    {
        PointPair2 reference = edges[0];
        IDictionary<double, IList<PointPair2>> byOffset = new Dictionary<double, IList<PointPair2>>();
        foreach (PointPair2 edge in edges)
        {
            Point2D start = edge.Start;
            Point2D projected = GeometryExtensions3.ProjectPoint(reference, start, false);
            double offset = RoundValue(GeometryHelper.Distance(start, projected));
            if (byOffset.ContainsKey(offset))
            {
                byOffset[offset].Add(edge);
                continue;
            }
            List<PointPair2> list = new List<PointPair2>();
            list.Add(edge);
            byOffset.Add(offset, list);
        }
        IList<PointPair2> result = new List<PointPair2>();
        foreach (IList<PointPair2> value in byOffset.Values)
        {
            IList<bool> keep = value.Select(e => true).ToList();
            int count = value.Count;
            for (int i = 0; i < count; i++)
            {
                if (!keep[i])
                {
                    continue;
                }
                PointPair2 first = value[i];
                for (int j = i + 1; j < count; j++)
                {
                    if (!keep[j])
                    {
                        continue;
                    }
                    PointPair2 second = value[j];
                    double firstStart = 0.0;
                    double firstEnd = GeometryHelper.Distance(first.Start, first.End);
                    Vector2D toStart = GeometryHelper.Difference(first.Start, second.Start);
                    double secondStart = 0.0;
                    // The second edge's endpoints become positions along the first edge, taken
                    // from the difference vector's GetScaleZ value and given a sign by
                    // IsPositiveDirection; a zero value leaves the position at 0.
                    if (toStart.GetScaleZ() > 0.0)
                    {
                        secondStart = IsPositiveDirection(toStart) ? toStart.GetScaleZ() : -toStart.GetScaleZ();
                    }
                    Vector2D toEnd = GeometryHelper.Difference(first.Start, second.End);
                    double secondEnd = 0.0;
                    if (toEnd.GetScaleZ() > 0.0)
                    {
                        secondEnd = IsPositiveDirection(toEnd) ? toEnd.GetScaleZ() : -toEnd.GetScaleZ();
                    }
                    // Overlap holds when the first edge's start lies in [secondStart, secondEnd),
                    // its end lies in (secondStart, secondEnd], or it strictly contains the second
                    // edge. Edges that only touch do not count: 0..10 and 10..15 fail every test.
                    if (!(firstStart >= secondStart && firstStart < secondEnd || (firstEnd > secondStart && firstEnd <= secondEnd || firstStart < secondStart && firstEnd > secondEnd)))
                    {
                        continue;
                    }
                    // Removal prefers the longer edge. If the first is longer it goes when
                    // removable, otherwise the second goes when removable. If the first is not
                    // longer, the second goes when removable, otherwise the first. Two ring edges
                    // both stay, and removing the first ends its inner loop.
                    if (first.Length() > second.Length())
                    {
                        if (canRemove(first))
                        {
                            keep[i] = false;
                            break;
                        }
                        if (canRemove(second))
                        {
                            keep[j] = false;
                        }
                    }
                    else if (canRemove(second))
                    {
                        keep[j] = false;
                    }
                    else if (canRemove(first))
                    {
                        keep[i] = false;
                        break;
                    }
                }
            }
            for (int k = 0; k < count; k++)
            {
                if (!keep[k])
                {
                    continue;
                }
                result.Add(value[k]);
            }
        }
        return result;
    }

    /// <summary>
    /// Drops segments whose endpoints share a 2D position, even when their Z values differ.
    /// </summary>
    private static List<LineSegment> RemoveDegenerate(IReadOnlyList<LineSegment> segments)
    {
        List<LineSegment> list = new List<LineSegment>();
        foreach (LineSegment segment in segments)
        {
            if (GeometryHelper.ToPoint2D(segment.start) != GeometryHelper.ToPoint2D(segment.end))
            {
                list.Add(segment);
            }
        }
        return list;
    }

    /// <summary>
    /// Reverses any segment whose 2D start is not before its end according to IsStartBeforeEnd, so
    /// an edge given in either direction yields one key; Z values move with their endpoints.
    /// </summary>
    private static List<LineSegment> Orient(IReadOnlyList<LineSegment> segments)
    {
        List<LineSegment> list = new List<LineSegment>();
        foreach (LineSegment segment in segments)
        {
            if (GeometryExtensions3.IsStartBeforeEnd(GeometryExtensions3.ProjectTo2D(segment)))
            {
                list.Add(segment);
                continue;
            }
            list.Add(new LineSegment(segment.end, segment.start));
        }
        return list;
    }

    /// <summary>
    /// Applies the IsStartBeforeEnd ordering to a vector by treating it as a segment from the
    /// origin, so axis signs agree with the ordering used by Orient.
    /// </summary>
    private static bool IsPositiveDirection(Vector2D vector)
    {
        PointPair2 pair = new PointPair2(new Point2D(0.0, 0.0), new Point2D(vector.GetScaleX(), vector.GetScaleY()));
        return GeometryExtensions3.IsStartBeforeEnd(pair);
    }

    /// <summary>
    /// Rounding unit directions to four decimals lets nearly parallel edges share a group key; for
    /// example, components 0.70710 and 0.70712 both become 0.7071.
    /// </summary>
    private static List<Vector2D> GetDirections(IReadOnlyList<PointPair2> edges)
    {
        List<Vector2D> list = new List<Vector2D>();
        foreach (PointPair2 edge in edges)
        {
            UnitVector2 direction = GeometryHelper.Direction(edge.Start, edge.End);
            Vector2D rounded = new Vector2D(RoundValue(direction.GetScaleX()), RoundValue(direction.GetScaleY()));
            list.Add(rounded);
        }
        return list;
    }

    /// <summary>
    /// True only if the point stored under the rounded key equals this point, so a segment endpoint
    /// displaced by a ring point or a lower point disqualifies the segment.
    /// </summary>
    private static bool IsRetained(IDictionary<Point2D, Tuple<Vector32, bool>> pointsByKey, Vector32 point)
    {
        Point2D key = RoundToKey(point);
        if (pointsByKey.ContainsKey(key))
        {
            return pointsByKey[key].Item1 == point;
        }
        return false;
    }

    /// <summary>
    /// Rounds X and Y to four decimals and ignores Z, so (1.23456, 2, 9) and (1.23458, 2, 0) share
    /// the key (1.2346, 2).
    /// </summary>
    private static Point2D RoundToKey(Vector32 point)
    {
        double x = Math.Round(point.X, 4);
        double y = Math.Round(point.Y, 4);
        return new Point2D(x, y);
    }

    private static double RoundValue(double value)
    {
        return Math.Round(value, 4);
    }

    /// <summary>
    /// Inserts under the rounded key, or replaces an existing entry only when that entry is not
    /// from a ring and the new point is lower. Example: a loose point at Z 5 is replaced by a
    /// segment end at Z 3 with the same key, while a ring point is never replaced. The returned
    /// flag reports whether the map changed.
    /// </summary>
    private static bool AddPoint(IDictionary<Point2D, Tuple<Vector32, bool>> pointsByKey, Vector32 point, bool fromRing)
    {
        bool result = false;
        Point2D key = RoundToKey(point);
        if (pointsByKey.ContainsKey(key))
        {
            Tuple<Vector32, bool> existing = pointsByKey[key];
            if (!existing.Item2 && point.Z < existing.Item1.Z)
            {
                pointsByKey[key] = new Tuple<Vector32, bool>(point, fromRing);
                result = true;
            }
            return result;
        }
        pointsByKey.Add(key, new Tuple<Vector32, bool>(point, fromRing));
        return true;
    }

    /// <summary>
    /// True only for a ring of exactly three vertices whose 2D positions
    /// GeometryHelper.AreCollinear reports as collinear; any other vertex count returns false.
    /// </summary>
    internal static bool IsTriangle(ItemSequence ring)
    {
        if (ring.Count != 3)
        {
            return false;
        }
        return GeometryHelper.AreCollinear(GeometryHelper.ToPoint2D(ring[0]), GeometryHelper.ToPoint2D(ring[1]), GeometryHelper.ToPoint2D(ring[2]));
    }
}
