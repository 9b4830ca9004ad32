/*
 * Polygon set operations on point rings: splitting a region along paths, and union, subtraction
 * and intersection of polygons, plus grouping of outer rings with their holes. The geometric
 * operations rest on ClipToRegion, which walks a path or outline against a region through three
 * indexes and returns the stretches lying inside it, with null meaning the whole input lies
 * inside. The ends of those stretches are inserted as vertices by InsertVertices. AssemblePolygons
 * can then walk the region ring and jump along chords to close pieces, while ComplementSegments
 * and ChainBuilder stitch outline stretches back into rings. The ItemGroup methods build on these:
 * they turn holes into further cutters, subtract or merge them one at a time, and regroup what
 * remains with ClusterPaths.
 */
using System;
using System.Collections.Generic;
using System.Linq;

static class PathMerger
{
    /// <summary>
    /// Splits the region along the given paths and returns the closed pieces.
    /// </summary>
    internal static List<ReadOnlyPointList> BuildChains(ReadOnlyPointList region, IReadOnlyList<ReadOnlyFrameList> paths)
    {
        // No paths means no chords, so nothing is split and an empty list is returned; the region
        // itself is not returned either.
        if (paths == null
            || paths.Count == 0)
        {
            return new List<ReadOnlyPointList>();
        }

        // Both ends of every path become vertices of the region through InsertVertices, because
        // AssemblePolygons finds chord ends by exact vertex equality and its dictionary lookup
        // throws on an end it cannot find. Each path must hold at least one point.
        var endPoints = new List<Point2D>();
        foreach (var path in paths)
        {
            endPoints.Add(path[0]);
            endPoints.Add(path[path.Count - 1]);
        }

        return AssemblePolygons(InsertVertices(region, endPoints), paths);
    }

    /// <summary>
    /// Clips the paths and the polygon outlines to the region before splitting it. With keepAll
    /// false, the run that begins at a path's first point is dropped when that point lies strictly
    /// inside, away from the border. When everything lies wholly inside, ClipToRegion returns null
    /// and BuildChains returns an empty list.
    /// </summary>
    internal static List<ReadOnlyPointList> BuildChainsExcluding(ReadOnlyPointList region, IReadOnlyList<ReadOnlyFrameList> paths, IReadOnlyList<ReadOnlyPointList> polygons)
    {
        var clipped = ClipToRegion(region, paths, polygons, false);
        return BuildChains(region, clipped);
    }

    /// <summary>
    /// Subtracts a path from a group, including the group's holes.
    /// </summary>
    internal static List<ItemGroup> ResolveJunctions(ItemGroup group, ReadOnlyPointList path)
    {
        var result = new List<ItemGroup>();
        // Subtracting the path from the outer ring can leave several parts, and each part is then
        // cut by every hole of the group in turn. CreateItemGroup can return null, as SplitGroup
        // checks, so such parts are skipped.
        foreach (var part in FindSpanningEdges(group.GetPrimary(), path))
        {
            if (part == null)
            {
                continue;
            }

            var primary = part.GetPrimary();
            var holes = new List<ReadOnlyPointList>();
            holes.AddRange(part.GetItems());
            foreach (var item in group.GetItems())
            {
                // Each hole must leave the part in exactly one piece; a hole that splits the part,
                // or removes it entirely, aborts the whole call with an exception. The part's
                // outline shrinks step by step, and the holes created along the way are collected.
                var split = FindSpanningEdges(primary, item);
                if (split?.Count != 1)
                {
                    throw new InvalidOperationException(StringResolver.ResolveString(-1973026934));
                }

                primary = split[0].GetPrimary();
                holes.AddRange(split[0].GetItems());
            }

            // The collected holes may overlap, so they are merged first. Each cluster's outer ring
            // becomes a hole of the new group, and any ring a cluster encloses (an island inside a
            // hole) is returned as a separate group without holes.
            var clusters = ClusterPaths(holes);
            result.Add(SurveyItemFactory.CreateItemGroup(primary, clusters.Select(c => c.GetPrimary())));
            foreach (var extra in clusters.SelectMany(c => c.GetItems()).ToList())
            {
                result.Add(SurveyItemFactory.CreateItemGroup(extra, null));
            }
        }

        return result;
    }

    /// <summary>
    /// Merges overlapping paths into groups.
    /// </summary>
    internal static List<ItemGroup> ClusterPaths(List<ReadOnlyPointList> paths)
    {
        // Zero or one path needs no merging; each path is wrapped as a group of its own.
        if (paths.Count < 2)
        {
            return paths.Select(c => SurveyItemFactory.ToItemGroup(c)).ToList();
        }

        // A copy is consumed so the caller's list is left intact. Shapes start with the first
        // path, and each further path is tested against every shape built so far, producing the
        // next shape list in tem1.
        var temlist = paths.ToList();
        var shapes = new List<ItemGroup>() { SurveyItemFactory.ToItemGroup(temlist[0]) };
        temlist.RemoveAt(0);
        while (temlist.Count > 0)
        {
            var firstShape = temlist[0];
            temlist.RemoveAt(0);

            // merged is the index in tem1 of the group the current path has joined, or -1 while it
            // has joined none.
            var hasMergedSplittedPolygon = false;
            var merged = -1;
            var tem1 = new List<ItemGroup>();

            foreach (var shape in shapes)
            {
                // A path that merges with several shapes joins them into one: once it has merged
                // with a shape, each further shape is merged into that group by its outline (the
                // group keeps its holes; the shape's own are not carried). It is added as a new
                // shape only when it merged with none.
                var temshape = merged < 0 ? SplitGroup(shape, firstShape) : SplitGroup(tem1[merged], shape.GetPrimary());
                // Only a single resulting group counts as a merge. Two groups mean the outlines
                // are apart. SplitGroup also returns several groups when it emits island groups
                // beside the merged one. In both cases the shape is kept unchanged.
                if (temshape.Count == 1)
                {
                    // Example: with shapes [A, B] and a path P overlapping both, A merged with P
                    // becomes tem1[0] and merged becomes 0. B is then merged into tem1[0] by its
                    // outline, leaving one shape where there were two.
                    if (merged < 0)
                    {
                        merged = tem1.Count;
                        tem1.Add(temshape.First());
                    }
                    else
                    {
                        tem1[merged] = temshape.First();
                    }
                    hasMergedSplittedPolygon = true;
                }
                else
                {
                    tem1.Add(shape);
                }
            }

            // A path that merged with no shape starts a shape of its own.
            if (!hasMergedSplittedPolygon)
            {
                tem1.Add(SurveyItemFactory.ToItemGroup(firstShape));
            }
            shapes = tem1;
        }

        return shapes;
    }

    /// <summary>
    /// Adds a path to a group; the group's holes are reduced by the path.
    /// </summary>
    internal static List<ItemGroup> SplitGroup(ItemGroup group, ReadOnlyPointList path)
    {
        var result = new List<ItemGroup>();
        // ShortestBridge returns one group when the outlines overlap or one contains the other,
        // and two when they are apart. It does not return an empty list, so one of the two
        // branches below always runs.
        var union = ShortestBridge(group.GetPrimary(), path);
        if (union.Count == 2)
        {
            // The outlines are apart: the group is returned as it was, followed by the path as a
            // new group.
            result.Add(group);
            result.Add(SurveyItemFactory.ToItemGroup(path));
        }
        else if (union.Count == 1)
        {
            var merged = union[0];
            var holes = new List<ReadOnlyPointList>();
            holes.AddRange(merged.GetItems());
            // Each old hole is reduced by the path. A hole the path covers completely disappears,
            // and a hole the path splits leaves each piece as a hole. For a path lying wholly
            // inside a hole, FindSpanningEdges returns the hole with the path as its hole, so the
            // hole stays and the path is emitted as a separate group before the merged one.
            foreach (var hole in group.GetItems())
            {
                foreach (var part in FindSpanningEdges(hole, path))
                {
                    holes.Add(part.GetPrimary());
                    foreach (var inner in part.GetItems())
                    {
                        result.Add(SurveyItemFactory.CreateItemGroup(inner, null));
                    }
                }
            }

            // The merged ring keeps the holes the union itself produced as well as the reduced old
            // holes; a null group raises an exception rather than being skipped.
            var created = SurveyItemFactory.CreateItemGroup(merged.GetPrimary(), holes);
            if (created == null)
            {
                throw new InvalidOperationException(StringResolver.ResolveString(-1973026975));
            }
            result.Add(created);
        }

        return result;
    }

    /// <summary>
    /// Computes the union of two polygons. Returns both polygons when they do not touch.
    /// </summary>
    internal static List<ItemGroup> ShortestBridge(ReadOnlyPointList first, ReadOnlyPointList second)
    {
        // Null means the second outline lies wholly inside first, so the union is first alone.
        var crossings = FindCrossings(first, second);
        if (crossings == null)
        {
            return new List<ItemGroup>() { SurveyItemFactory.ToItemGroup(first) };
        }

        // No crossings: either first lies in or on second, or the two are apart. Only first[0] is
        // tested, for containment in second or nearness to second's edges through an index built
        // from those edges and half of second's bounding height.
        if (crossings.Count == 0)
        {
            var nearIndex = new SegmentIndex2(GeometryExtensions5.ToShape(second).GetHeight() * 0.5, 30);
            nearIndex.AddSites(GeometryExtensions5.GetEdges(second));
            if (GeometryExtensions5.ContainsPoint(second, first[0]) || nearIndex.IsWithinTolerance(first[0]))
            {
                return new List<ItemGroup>() { SurveyItemFactory.ToItemGroup(second) };
            }
            return new List<ItemGroup>() { SurveyItemFactory.ToItemGroup(first), SurveyItemFactory.ToItemGroup(second) };
        }

        // The ends of the crossing stretches are inserted into both rings, so the rings share
        // identical vertices wherever their outlines meet.
        var endPoints = new List<Point2D>();
        foreach (var crossing in crossings)
        {
            endPoints.Add(crossing[0]);
            endPoints.Add(crossing[crossing.Count - 1]);
        }

        var splitFirst = InsertVertices(first, endPoints);
        var splitSecond = InsertVertices(second, endPoints);
        // With the shared vertices in place, the stretches of each outline inside the other are
        // found again. ComplementSegments then keeps the stretches of each outline lying outside
        // the other, and together these trace the union's boundary.
        var firstInsideSecond = FindCrossings(splitSecond, splitFirst);
        var secondInsideFirst = FindCrossings(splitFirst, splitSecond);
        var outline = ComplementSegments(splitFirst, firstInsideSecond);
        outline.AddRange(ComplementSegments(splitSecond, secondInsideFirst));

        // ChainBuilder joins the edges of those stretches back into closed rings.
        var builder = new ChainBuilder();
        foreach (var segment in outline)
        {
            foreach (var edge in GeometryExtensions4.GetEdges(segment))
            {
                builder.AddSegment(edge);
            }
        }

        var polygons = builder.GetSegments();
        if (polygons.Count == 0)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973027036));
        }

        // The ring with the largest area becomes the outer boundary and all others become holes.
        // Example: rings of area 100 and 4 give an outer ring of area 100 with one hole. On a tie
        // the first ring wins, since only a strictly larger area replaces it.
        var largest = -1;
        var largestArea = double.MinValue;
        for (int i = 0; i < polygons.Count; i++)
        {
            var area = GeometryExtensions5.ComputeArea(polygons[i]);
            if (area > largestArea)
            {
                largestArea = area;
                largest = i;
            }
        }

        var outer = polygons[largest];
        var holes = new List<ReadOnlyPointList>();
        for (int i = 0; i < polygons.Count; i++)
        {
            if (i != largest)
            {
                holes.Add(polygons[i]);
            }
        }

        var group = SurveyItemFactory.CreateItemGroup(outer, holes);
        if (group == null)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973026975));
        }
        return new List<ItemGroup>() { group };
    }

    /// <summary>
    /// Subtracts the second polygon from the first one.
    /// </summary>
    internal static List<ItemGroup> FindSpanningEdges(ReadOnlyPointList region, ReadOnlyPointList cutter)
    {
        // Crossings are the stretches of cutter's outline lying inside region. Null means the
        // cutter lies wholly inside, so the result is region with the cutter as a hole.
        var crossings = FindCrossings(region, cutter);
        if (crossings == null)
        {
            return new List<ItemGroup>() { SurveyItemFactory.CreateItemGroup(region, new List<ReadOnlyPointList>() { cutter }) };
        }

        // No crossings: region is removed only when every one of its vertices lies inside the
        // cutter or near its edges. Otherwise region is returned whole, so a cutter that is apart
        // from it has no effect.
        if (crossings.Count == 0)
        {
            var nearIndex = new SegmentIndex2(GeometryExtensions5.ToShape(cutter).GetHeight() * 0.5, 30);
            nearIndex.AddSites(GeometryExtensions5.GetEdges(cutter));
            if (region.All(p => GeometryExtensions5.ContainsPoint(cutter, p) || nearIndex.IsWithinTolerance(p)))
            {
                return new List<ItemGroup>();
            }
            return new List<ItemGroup>() { SurveyItemFactory.CreateItemGroup(region, null) };
        }

        var endPoints = new List<Point2D>();
        foreach (var crossing in crossings)
        {
            endPoints.Add(crossing[0]);
            endPoints.Add(crossing[crossing.Count - 1]);
        }

        // Region is split along the crossing stretches into closed pieces. The stretch ends are
        // inserted as vertices into the cutter's ring too, so its edges can be compared with the
        // piece edges by PointPair2 equality.
        var pieces = AssemblePolygons(InsertVertices(region, endPoints), crossings);
        var cutterEdges = new HashSet<PointPair2>(GeometryExtensions5.GetEdges(GeometryExtensions5.ReverseIfConvex(InsertVertices(cutter, endPoints))));
        var kept = new List<ReadOnlyPointList>();
        foreach (var piece in pieces)
        {
            // The cutter ring goes through ReverseIfConvex and each piece through
            // ReverseIfNotConvex before edges are compared, so a match depends on the direction
            // each ring ends up in. A piece is kept when at least one of its edges is also a
            // cutter edge; ClipPath applies the same test and keeps the other pieces.
            var oriented = GeometryExtensions5.ReverseIfNotConvex(piece);
            var isFree = true;
            foreach (var edge in GeometryExtensions5.GetEdges(oriented))
            {
                if (cutterEdges.Contains(edge))
                {
                    isFree = false;
                    break;
                }
            }

            if (!isFree)
            {
                kept.Add(oriented);
            }
        }

        return kept.Select(c => SurveyItemFactory.ToItemGroup(c)).ToList();
    }

    /// <summary>
    /// Subtracts each of the paths from the group in turn.
    /// </summary>
    internal static List<ItemGroup> ResolveAgainstPaths(ItemGroup group, IReadOnlyList<ReadOnlyPointList> paths)
    {
        // Holes are turned into extra cutters: the group is reduced to its outer ring, and its
        // holes are appended after the given paths, so they are subtracted last.
        if (group.GetItems().Any())
        {
            var allPaths = paths.ToList();
            allPaths.AddRange(group.GetItems());
            return ResolveAgainstPaths(SurveyItemFactory.ToItemGroup(group.GetPrimary()), allPaths);
        }

        // Paths are subtracted one at a time. While the group stays in one piece the loop goes on
        // with it; once it splits, each piece is handled recursively with the paths not yet used.
        // ToList copies the list, so the recursive calls cannot consume remaining.
        var remaining = paths.ToList();
        while (remaining.Any())
        {
            var path = remaining[0];
            remaining.RemoveAt(0);
            var parts = ResolveJunctions(group, path);
            if (parts.Count == 1)
            {
                group = parts[0];
            }
            else
            {
                if (parts.Count == 0)
                {
                    // Nothing is left of the group, and later paths cannot bring it back.
                    return new List<ItemGroup>();
                }

                var result = new List<ItemGroup>();
                foreach (var part in parts)
                {
                    result.AddRange(ResolveAgainstPaths(part, remaining));
                }
                return result;
            }
        }

        return new List<ItemGroup>() { group };
    }

    /// <summary>
    /// Intersects the group with path: the outer ring is clipped to the path, then the group's
    /// holes are subtracted from each piece. A hole that is apart from a piece leaves it unchanged,
    /// because FindSpanningEdges returns such a region whole.
    /// </summary>
    internal static List<ItemGroup> ExpandSegments(ItemGroup group, ReadOnlyPointList path)
    {
        var clipped = ClipPath(group.GetPrimary(), path);
        var result = new List<ItemGroup>();
        foreach (var part in clipped)
        {
            result.AddRange(ResolveAgainstPaths(SurveyItemFactory.ToItemGroup(part), group.GetItems()));
        }
        return result;
    }

    /// <summary>
    /// Intersects the group with every path in turn, applying each path to all the groups produced
    /// so far. With no paths the original group is returned alone; a group whose intersection is
    /// empty drops out of the next list.
    /// </summary>
    internal static List<ItemGroup> ExpandAllSegments(ItemGroup group, IReadOnlyList<ReadOnlyPointList> paths)
    {
        var remaining = paths.ToList();
        var groups = new List<ItemGroup>() { group };
        while (remaining.Count > 0)
        {
            var path = remaining[0];
            remaining.RemoveAt(0);
            var next = new List<ItemGroup>();
            foreach (var current in groups)
            {
                next.AddRange(ExpandSegments(current, path));
            }
            groups = next;
        }
        return groups;
    }

    /// <summary>
    /// Computes the area common to all the paths.
    /// </summary>
    internal static List<ReadOnlyPointList> OrderPaths(IReadOnlyList<ReadOnlyPointList> paths)
    {
        // With fewer than two paths, a copy of the list is returned unchanged.
        if (paths.Count < 2)
        {
            return paths.ToList();
        }

        // The running result starts as the first path and is intersected with each further path,
        // and it may split into several pieces. Once it is empty it stays empty, so any step that
        // finds no overlap makes the final result empty.
        var remaining = paths.ToList();
        var result = new List<ReadOnlyPointList>() { remaining[0] };
        remaining.RemoveAt(0);
        while (remaining.Count > 0)
        {
            var path = remaining[0];
            remaining.RemoveAt(0);
            var next = new List<ReadOnlyPointList>();
            foreach (var current in result)
            {
                next.AddRange(ClipPath(current, path));
            }
            result = next;
        }
        return result;
    }

    /// <summary>
    /// Computes the intersection of two polygons.
    /// </summary>
    internal static List<ReadOnlyPointList> ClipPath(ReadOnlyPointList region, ReadOnlyPointList cutter)
    {
        // Null means the cutter lies wholly inside region, so the intersection is the cutter
        // itself.
        var crossings = FindCrossings(region, cutter);
        if (crossings == null)
        {
            return new List<ReadOnlyPointList>() { cutter };
        }

        // No crossings: either region lies in the cutter or the two are apart. Only region[0] is
        // tested, and nearness to the cutter's edges counts as inside.
        if (crossings.Count == 0)
        {
            var nearIndex = new SegmentIndex2(GeometryExtensions5.ToShape(cutter).GetHeight() * 0.5, 30);
            nearIndex.AddSites(GeometryExtensions5.GetEdges(cutter));
            if (GeometryExtensions5.ContainsPoint(cutter, region[0]) || nearIndex.IsWithinTolerance(region[0]))
            {
                return new List<ReadOnlyPointList>() { region };
            }
            return new List<ReadOnlyPointList>();
        }

        var endPoints = new List<Point2D>();
        foreach (var crossing in crossings)
        {
            endPoints.Add(crossing[0]);
            endPoints.Add(crossing[crossing.Count - 1]);
        }

        // Pieces are built as in FindSpanningEdges, but here a piece is kept only when none of its
        // edges appears among the reoriented cutter's edges.
        var pieces = AssemblePolygons(InsertVertices(region, endPoints), crossings);
        var cutterEdges = new HashSet<PointPair2>(GeometryExtensions5.GetEdges(GeometryExtensions5.ReverseIfConvex(InsertVertices(cutter, endPoints))));
        var kept = new List<ReadOnlyPointList>();
        foreach (var piece in pieces)
        {
            var oriented = GeometryExtensions5.ReverseIfNotConvex(piece);
            var isFree = true;
            foreach (var edge in GeometryExtensions5.GetEdges(oriented))
            {
                if (cutterEdges.Contains(edge))
                {
                    isFree = false;
                    break;
                }
            }

            if (isFree)
            {
                kept.Add(oriented);
            }
        }
        return kept;
    }

    /// <summary>
    /// Returns the parts of the second polygon's outline that lie inside the first polygon,
    /// or null when the outline lies entirely inside.
    /// </summary>
    internal static List<ReadOnlyFrameList> FindCrossings(ReadOnlyPointList region, ReadOnlyPointList polygon)
    {
        // The polygon is clipped as a closed outline with keepAll true, so every inside stretch is
        // reported. An empty list means none of the outline is inside: the outlines are apart, or
        // region lies within polygon.
        return ClipToRegion(region, new List<ReadOnlyFrameList>(), new List<ReadOnlyPointList>() { polygon }, true);
    }

    /// <summary>
    /// Clips one open path with the caller's keepAll; null again means the path lies wholly inside.
    /// </summary>
    internal static List<ReadOnlyFrameList> FindCrossingsFor(ReadOnlyPointList region, ReadOnlyFrameList path, bool keepAll)
    {
        return ClipToRegion(region, new List<ReadOnlyFrameList>() { path }, new List<ReadOnlyPointList>(), keepAll);
    }

    /// <summary>
    /// Splits the region along chords whose end points are vertices of the region and
    /// returns the closed pieces.
    /// </summary>
    private static List<ReadOnlyPointList> AssemblePolygons(ReadOnlyPointList region, IReadOnlyList<ReadOnlyFrameList> chords)
    {
        // Each chord is stored under both of its ends. A walk removes only the key it starts at or
        // passes through, so the chord's other end stays in the map. The same chord is then walked
        // a second time, in reverse, and bounds the piece on its other side. Example: a chord p..q
        // started at p closes along the ring from q back to p. Started later at q, it closes along
        // the ring from p to q.
        IDictionary<Point2D, ReadOnlyFrameList> chordsByEnd = new Dictionary<Point2D, ReadOnlyFrameList>();
        foreach (var chord in chords)
        {
            // A chord whose ends coincide cannot split the region and is skipped.
            if (chord[0] == chord[chord.Count - 1])
            {
                continue;
            }

            // An end point may belong to only one chord: Dictionary.Add throws on a repeated key,
            // and that error is wrapped in an exception with a resolved message.
            try
            {
                chordsByEnd.Add(chord[0], chord);
                chordsByEnd.Add(chord[chord.Count - 1], chord);
            }
            catch (Exception ex)
            {
                throw new Exception(StringResolver.ResolveString(-1973030689), ex);
            }
        }

        // Chord ends must be vertices of region, matched by exact equality, and region must not
        // repeat a vertex, since Add throws on one.
        IDictionary<Point2D, int> indexByPoint = new Dictionary<Point2D, int>();
        for (int i = 0; i < region.Count; i++)
        {
            indexByPoint.Add(region[i], i);
        }

        var polygons = new List<ReadOnlyPointList>();
        var points = new List<Point2D>();
        // Each pass starts at a remaining chord end, lays the chord down from that end, and walks
        // the region forward from the chord's far end.
        while (chordsByEnd.Any())
        {
            var entry = chordsByEnd.First();
            var start = entry.Key;
            var chordPoints = chordsByEnd[start].ToList();
            if (chordPoints[chordPoints.Count - 1] == start)
            {
                chordPoints.Reverse();
            }
            points.AddRange(chordPoints);
            chordsByEnd.Remove(start);

            var current = points.Last();
            var index = indexByPoint[current];
            var isClosed = false;
            while (!isClosed)
            {
                // The walk moves forward by index, wrapping at the end, until the start point
                // comes round again and closes the piece. A chord end met on the way diverts the
                // walk along that chord, and it resumes at the vertex after the chord's far end.
                index = (index + 1) % region.Count;
                current = region[index];
                if (current == start)
                {
                    isClosed = true;
                }
                else if (chordsByEnd.ContainsKey(current))
                {
                    chordPoints = chordsByEnd[current].ToList();
                    if (chordPoints[chordPoints.Count - 1] == current)
                    {
                        chordPoints.Reverse();
                    }
                    points.AddRange(chordPoints);
                    chordsByEnd.Remove(current);
                    current = points.Last();
                    index = indexByPoint[current];
                }
                else
                {
                    points.Add(current);
                }
            }

            // BuildPolygon may return null for the collected points, and such pieces are dropped.
            // points is reused, so it is cleared for the next piece.
            var polygon = GeometryExtensions5.BuildPolygon(points);
            if (polygon != null)
            {
                polygons.Add(polygon);
            }
            points.Clear();
        }
        return polygons;
    }

    /// <summary>
    /// Returns the parts of the paths and polygon outlines that lie inside the region,
    /// or null when they lie entirely inside.
    /// </summary>
    private static List<ReadOnlyFrameList> ClipToRegion(ReadOnlyPointList region, IReadOnlyList<ReadOnlyFrameList> paths, IReadOnlyList<ReadOnlyPointList> polygons, bool keepAll)
    {
        // Three indexes serve the clipping: insideIndex answers containment, edgeIndex finds
        // segments meeting region edges, and nearIndex tests nearness to an edge and supplies the
        // points each segment is walked through. Its first argument is a quarter of the mean of
        // width and height; for bounds 40 by 20 that is (40 + 20) * 0.5 * 0.25 = 7.5.
        var bounds = GeometryExtensions5.ToShape(region);
        var nearIndex = new SegmentIndex2((bounds.GetWidth() + bounds.GetHeight()) * 0.5 * 0.25, 30);
        var insideIndex = new SpatialBucketIndex(region);
        var edgeIndex = new SegmentIndex();
        var edges = GeometryExtensions5.GetEdges(region);
        nearIndex.AddSites(edges);
        edgeIndex.Add3(edges);

        // result stays null until some input yields a non-null clip. Null is therefore returned
        // only when every path and outline lies wholly inside, or when there is no input at all.
        List<ReadOnlyFrameList> result = null;
        foreach (var path in paths)
        {
            var parts = ClipPolyline(insideIndex, edgeIndex, nearIndex, path, keepAll);
            if (parts != null)
            {
                if (result == null)
                {
                    result = parts;
                }
                else
                {
                    result.AddRange(parts);
                }
            }
        }

        foreach (var polygon in polygons)
        {
            // Outlines are clipped as closed rings with keepAll true, whatever the caller's flag
            // says.
            var parts = ClipPolyline(insideIndex, edgeIndex, nearIndex, GeometryExtensions5.ToClosedPolygon(polygon), true);
            if (parts != null)
            {
                if (parts.Count > 0)
                {
                    // On a closed ring, the first and last stretches can be one stretch cut at the
                    // ring's seam. When the last ends where the first starts, they are joined
                    // without repeating that point. Example: [c, d, a] and [a, b] become [c, d, a,
                    // b].
                    var last = parts[parts.Count - 1];
                    var first = parts[0];
                    if (last[last.Count - 1] == first[0])
                    {
                        parts.Remove(last);
                        parts.Remove(first);
                        var joined = last.ToList();
                        for (int i = 1; i < first.Count; i++)
                        {
                            joined.Add(first[i]);
                        }

                        var path = GeometryExtensions4.MakeValidPath(joined);
                        if (path != null)
                        {
                            parts.Add(path);
                        }
                    }

                    if (result == null)
                    {
                        result = parts;
                    }
                    else
                    {
                        result.AddRange(parts);
                    }
                }
                else if (result == null)
                {
                    result = parts;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Cuts one path into the stretches that lie inside the region, splitting them where they cross
    /// its edges, or returns null when the whole path lies inside.
    /// </summary>
    private static List<ReadOnlyFrameList> ClipPolyline(SpatialBucketIndex insideIndex, SegmentIndex edgeIndex, SegmentIndex2 nearIndex, ReadOnlyFrameList path, bool keepAll)
    {
        // A point counts as inside when the bucket index contains it or it lies near an edge, so
        // points on the border are kept.
        bool IsInside(Point2D point)
        {
            if (insideIndex.Contains(point))
            {
                return true;
            }
            return nearIndex.IsWithinTolerance(point);
        }

        path = GeometryExtensions4.MakeValidPath(path);
        var parts = new List<ReadOnlyFrameList>();
        var current = new List<Point2D>();
        // startsInside marks a run that began at the path's first point strictly inside, away from
        // the border; with keepAll false that run is not saved. The flag is reset after the first
        // run closes, so only that run is affected.
        var startsInside = false;
        var firstPoint = path[0];
        if (IsInside(firstPoint))
        {
            current.Add(firstPoint);
            if (!nearIndex.IsWithinTolerance(firstPoint))
            {
                startsInside = true;
            }
        }

        for (int i = 1; i < path.Count; i++)
        {
            var end = path[i];
            var start = path[i - 1];
            var pieces = nearIndex.NearestPoints(new PointPair2(start, end), false);
            for (int j = 1; j < pieces.Count; j++)
            {
                var point = pieces[j];
                var previous = pieces[j - 1];
                var isInside = insideIndex.Contains(point);
                var isNear = nearIndex.IsWithinTolerance(point);
                var keep = false;
                var restart = false;
                // A point strictly inside is kept. A point near the border is kept when it opens a
                // run, or when the midpoint of the step to it is inside. Otherwise the step came
                // from outside, so the run closes and a new one starts at this border point
                // (restart). A point neither inside nor near closes the run and starts nothing.
                if (isInside || isNear)
                {
                    if (isNear)
                    {
                        if (current.Any())
                        {
                            keep = IsInside(GeometryHelper.Midpoint(previous, point));
                        }
                        else
                        {
                            keep = true;
                        }
                    }
                    else
                    {
                        keep = true;
                    }
                    restart = !keep;
                }

                if (keep)
                {
                    // Consecutive equal points are collapsed so that no run holds a zero-length
                    // step.
                    if (!(current.Any() && current.Last() == point))
                    {
                        current.Add(point);
                    }
                }
                else
                {
                    if (current.Count > 0)
                    {
                        // The closed run is saved through MakeValidPath, which can return null,
                        // and a null run is dropped.
                        if (keepAll || !startsInside)
                        {
                            var part = GeometryExtensions4.MakeValidPath(current);
                            if (part != null)
                            {
                                parts.Add(part);
                            }
                        }
                        current = new List<Point2D>();
                        startsInside = false;
                    }

                    if (restart)
                    {
                        current.Add(point);
                    }
                }
            }
        }

        // When nothing was cut off and the open run starts where the path does and holds as many
        // points as the path, the path is taken to lie wholly inside. Null signals this to
        // ClipToRegion.
        if (parts.Count == 0 && current.Count == path.Count && current[0] == path[0])
        {
            return null;
        }

        // A trailing run of a single point holds no segment and is ignored.
        if (current.Count >= 2)
        {
            // The trailing run is kept only with keepAll or when it did not start strictly inside.
            // This matches the rule applied to runs closed inside the loop.
            if (keepAll || !startsInside)
            {
                var part = GeometryExtensions4.MakeValidPath(current);
                if (part != null)
                {
                    parts.Add(part);
                }
            }
        }

        // Break the parts where they cross an edge of the region.
        var result = new List<ReadOnlyFrameList>();
        // A segment the edge index reports as meeting any region edge is dropped, and the run is
        // split there. Points within 1e-06 of the last kept point are skipped. Example: a part a,
        // b, c, d whose segment b-c meets an edge yields a-b and c-d.
        foreach (var part in parts)
        {
            var points = new List<Point2D>();
            for (int i = 0; i < part.Count - 1; i++)
            {
                var segment = new PointPair2(part[i], part[i + 1]);
                if (edgeIndex.FindIntersections(segment, false).Count > 0)
                {
                    if (points.Count >= 2)
                    {
                        var piece = GeometryExtensions4.MakeValidPath(points);
                        if (piece != null)
                        {
                            result.Add(piece);
                        }
                    }
                    points.Clear();
                }
                else
                {
                    if (points.Count == 0)
                    {
                        points.Add(segment.Start);
                    }

                    if (!GeometryHelper.AreClose(segment.End, points.Last(), 1e-06))
                    {
                        points.Add(segment.End);
                    }
                }
            }

            if (points.Count >= 2)
            {
                var piece = GeometryExtensions4.MakeValidPath(points);
                if (piece != null)
                {
                    result.Add(piece);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Inserts the points that are not yet vertices of the polygon into its nearest edges.
    /// </summary>
    private static ReadOnlyPointList InsertVertices(ReadOnlyPointList polygon, IEnumerable<Point2D> points)
    {
        // known holds the current vertices, so points already on the ring, or repeated in the
        // input, are not inserted twice.
        var known = new HashSet<Point2D>(polygon);
        var edges = GeometryExtensions5.GetEdges(polygon).ToList();
        foreach (var point in points)
        {
            if (!known.Contains(point))
            {
                // The point goes into the edge whose projection of it lies closest. Edges are
                // replaced in the list, so later points can land on the halves just created.
                var nearest = -1;
                var nearestDistance = double.MaxValue;
                for (int i = 0; i < edges.Count; i++)
                {
                    var distance = GeometryHelper.Distance(GeometryExtensions3.ProjectPoint(edges[i], point, true), point);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearest = i;
                    }
                }

                var edge = edges[nearest];
                edges.RemoveAt(nearest);
                // Inserting the second half first, then the first half at the same index, leaves
                // start-point followed by point-end. Example: square A, B, C, D with P on B-C
                // gives edges A-B, B-P, P-C, C-D, D-A.
                edges.Insert(nearest, new PointPair2(point, edge.End));
                edges.Insert(nearest, new PointPair2(edge.Start, point));
                known.Add(point);
            }
        }

        // Vertices are read back as the first edge's start and then every edge's end, so the list
        // closes on its first point before BuildPolygon.
        var vertices = new List<Point2D>();
        vertices.Add(edges[0].Start);
        foreach (var edge in edges)
        {
            vertices.Add(edge.End);
        }
        return GeometryExtensions5.BuildPolygon(vertices);
    }

    /// <summary>
    /// Returns the parts of the polygon's outline that are not covered by the segments.
    /// </summary>
    internal static List<ReadOnlyFrameList> ComplementSegments(ReadOnlyPointList polygon, IReadOnlyList<ReadOnlyFrameList> segments)
    {
        // Interior points of the segments mark covered stretches of the outline, and their end
        // points mark where covered and uncovered stretches meet.
        var interior = new HashSet<Point2D>();
        var ends = new HashSet<Point2D>();
        foreach (var segment in segments)
        {
            ends.Add(segment.First());
            ends.Add(segment.Last());
            for (int i = 1; i < segment.Count - 1; i++)
            {
                interior.Add(segment[i]);
            }
        }

        // Walking the closed ring skips covered interior points. A run is cut at each segment end
        // once it holds two points, and the next run begins at the next uncovered point, usually
        // the far end of the covered stretch. Example: ring a, b, c, d, a with segment b, c, d
        // yields a-b and d-a.
        var ring = GeometryExtensions5.ToClosedPolygon(polygon);
        var result = new List<ReadOnlyFrameList>();
        var points = new List<Point2D>();
        for (int i = 0; i < ring.Count; i++)
        {
            var point = ring[i];
            if (!interior.Contains(point))
            {
                points.Add(point);
                if (ends.Contains(point) && points.Count >= 2)
                {
                    var part = GeometryExtensions4.MakeValidPath(points);
                    if (part != null)
                    {
                        result.Add(part);
                    }
                    points.Clear();
                }
            }
        }

        // The run still open at the ring's end is emitted as its own part, not joined to the first
        // one; MakeValidPath returning null drops it.
        var rest = GeometryExtensions4.MakeValidPath(points);
        if (rest != null)
        {
            result.Add(rest);
        }
        return result;
    }
}
