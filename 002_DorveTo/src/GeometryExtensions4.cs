/*
 * Converts between two polyline forms, ItemList of Vector32 vertices and ReadOnlyFrameList of
 * Point2D points, and measures, validates, joins and splits them. Most operations first copy the
 * input with ToVertexList or ToPointList, then work on consecutive pairs through GetEdges, which
 * drops zero-length pairs. MakeValidPath and MakeValidRing are the shared exit check: JoinPaths,
 * InterpolateHeights and SplitPath pass their results through them, so those callers can get null
 * back. SplitPath breaks a vertex sequence wherever the next point was already visited or either
 * segment index flags the new segment, sending closed parts to GeometryExtensions5.BuildRing and
 * open ones to MakeValidRing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class GeometryExtensions4
{
    /// <summary>
    /// Copies each item into a new list so it can be indexed and counted; the result is never the
    /// source object itself.
    /// </summary>
    public static IReadOnlyList <Vector32> ToVertexList(this ItemList @this)
    {
        List <Vector32> list = new List <Vector32>();

        foreach (var item in @this)
            list.Add(item);

        return list;
    }

    /// <summary>
    /// Pairs each vertex with the next; a pair of equal vertices is skipped but the walk still
    /// advances, so A, A, B yields the single edge A to B. No closing edge is added, so a ring has
    /// one only when its last vertex repeats the first.
    /// </summary>
    public static IReadOnlyList <LineSegment> GetEdges(this ItemList @this)
    {
        List <LineSegment> list = new List <LineSegment>();

        // Get the vertices.

        var vertices = @this.ToVertexList();

        if (vertices.Count < 2)     // no segments can be made from one vertex...
            return list;            // ... so return the empty list.

        Vector32 a = vertices[0];

        for (int i = 1; i < vertices.Count; ++i)
        {
            Vector32 b = vertices[i];

            if (a != b)     // No empty segments.
                list.Add(new LineSegment(a, b));

            a = b;          // Advance to the next pair.
        }

        return list;
    }

    /// <summary>
    /// Same pairing as the ItemList overload, over 2D points, producing PointPair2 segments.
    /// </summary>
    public static IReadOnlyList <PointPair2> GetEdges(this ReadOnlyFrameList @this)
    {
        List <PointPair2> list = new List <PointPair2>();

        // Get the points.

        var points = @this.ToPointList();

        if (points.Count < 2)       // no segments can be made from one point...
            return list;            // ... so return the empty list.

        Point2D a = points[0];

        for (int i = 1; i < points.Count; ++i)
        {
            Point2D b = points[i];

            if (a != b)     // No empty segments.
                list.Add(new PointPair2(a, b));

            a = b;          // Advance to the next pair.
        }

        return list;
    }

    public static Rectangle2 ToLineGeometry(this ReadOnlyFrameList @this)
    {
        return GeometryExtensions.BoundsOf(@this.ToPointList());
    }

    public static Envelope ToPolygonGeometry(this ItemList @this)
    {
        return GeometryExtensions.BoundsOf(@this.ToVertexList());
    }

    /// <summary>
    /// Bounds of just the two endpoints, passed to BoundsOf as a two-item list.
    /// </summary>
    public static Envelope ToSegmentGeometry(this LineSegment @this)
    {
        List <Vector32> vertices = new List <Vector32>();

        vertices.Add(@this.start);
        vertices.Add(@this.end);

        return GeometryExtensions.BoundsOf(vertices);
    }

    public static Rectangle2 ToSegmentGeometry(this PointPair2 @this)
    {
        List <Point2D> points = new List <Point2D>();

        points.Add(@this.Start);
        points.Add(@this.End);

        return GeometryExtensions.BoundsOf(points);
    }

    public static IReadOnlyList <Point2D> ToPointList(this ReadOnlyFrameList @this)
    {
        List <Point2D> list = new List <Point2D>();

        foreach (var item in @this)
            list.Add(item);

        return list;
    }

    /// <summary>
    /// Projects every vertex to 2D with GeometryHelper.ToPoint2D, dropping heights, with no
    /// duplicate or validity checks.
    /// </summary>
    public static ReadOnlyFrameList ToPath(this ItemList @this)
    {
        var vertices = @this.ToVertexList();

        return new ReadOnlyFrameList(vertices.Select(vertex => GeometryHelper.ToPoint2D(vertex)));
    }

    /// <summary>
    /// Expects at least one vertex, since both the first and last are read; the first is appended
    /// only when the last differs, so an already closed ring comes back unchanged in a new
    /// ItemList.
    /// </summary>
    public static ItemList CloseRing(this ItemList @this)
    {
        List <Vector32> vertices = @this.ToVertexList().ToList();

        if (vertices[vertices.Count - 1] != vertices[0])
            vertices.Add(vertices[0]);

        return new ItemList(vertices);
    }

    /// <summary>
    /// Wraps the points as given, without the cleanup and checks of MakeValidPath.
    /// </summary>
    public static ReadOnlyFrameList WrapPath(IEnumerable <Point2D> points)
    {
        return new ReadOnlyFrameList(points);
    }

    /// <summary>
    /// Removes consecutive repeats, keeping the last of each run, then rejects results with fewer
    /// than two points or with any repeated point other than a closing one. Example: P, P, Q, P
    /// becomes P, Q, P, which passes because the only repeat is the end matching the start; P, Q,
    /// R, Q gives null because Q repeats without closing. Null input also gives null.
    /// </summary>
    public static ReadOnlyFrameList MakeValidPath(IEnumerable <Point2D> points)
    {
        if (points == null)
            return null;

        List <Point2D> source = points.ToList();
        List <Point2D> result = new List <Point2D>();

        for (int i = 0; i < source.Count - 1; ++i)
        {
            Point2D a = source[i];
            Point2D b = source[i + 1];

            if (a != b)     // Skip repeated points.
                result.Add(a);
        }

        // The last point has no successor to compare with, so it is kept whenever the input is not
        // empty.
        if (source.Count > 0)
            result.Add(source.Last());

        if (result.Count < 2)
            return null;

        HashSet <Point2D> distinct = new HashSet <Point2D>(result);

        // Only the closing point may repeat an earlier one.
        if (distinct.Count != result.Count)
        {
            if (!(distinct.Count + 1 == result.Count && result.First() == result.Last()))
                return null;
        }

        return new ReadOnlyFrameList(result);
    }

    /// <summary>
    /// Same cleanup as MakeValidPath, but repeats and duplicates are judged on 2D position, so
    /// vertices differing only in height count as equal and the later of a run is kept. The closing
    /// test compares the vertices themselves with ==, not their 2D points.
    /// </summary>
    public static ItemList MakeValidRing(IEnumerable <Vector32> vertices)
    {
        if (vertices == null)
            return null;

        List <Vector32> source = vertices.ToList();
        List <Vector32> result = new List <Vector32>();

        for (int i = 0; i < source.Count - 1; ++i)
        {
            Vector32 a = source[i];
            Vector32 b = source[i + 1];

            if (GeometryHelper.ToPoint2D(a) != GeometryHelper.ToPoint2D(b))     // Skip repeated positions.
                result.Add(a);
        }

        if (source.Count > 0)
            result.Add(source.Last());

        if (result.Count < 2)
            return null;

        HashSet <Point2D> distinct = new HashSet <Point2D>(result.Select(vertex => GeometryHelper.ToPoint2D(vertex)));

        // Only the closing vertex may repeat an earlier one.
        if (distinct.Count != result.Count)
        {
            if (!(distinct.Count + 1 == result.Count && result.First() == result.Last()))
                return null;
        }

        return new ItemList(result);
    }

    /// <summary>
    /// Wraps the vertices unchecked, unlike MakeValidRing.
    /// </summary>
    public static ItemList WrapRing(IEnumerable <Vector32> vertices)
    {
        return new ItemList(vertices);
    }

    /// <summary>
    /// Sums distances between consecutive points; an empty or single-point path has length 0.
    /// </summary>
    public static double GetLength(this ReadOnlyFrameList @this)
    {
        double length = 0.0;

        for (int i = 0; i < @this.Count - 1; ++i)
            length += GeometryHelper.Distance(@this[i], @this[i + 1]);

        return length;
    }

    public static double GetLength(this ItemList @this)
    {
        double length = 0.0;

        for (int i = 0; i < @this.Count - 1; ++i)
            length += GeometryHelper.Distance(@this[i], @this[i + 1]);

        return length;
    }

    /// <summary>
    /// Clamps the fraction to 0..1 before scaling by the length, so 1.5 on a 10-unit path becomes
    /// distance 10; with clamp set, GetPointAtDistance then does not extrapolate.
    /// </summary>
    public static Point2D GetPointAtFraction(this ReadOnlyFrameList @this, double fraction)
    {
        fraction = Math.Max(0.0, Math.Min(1.0, fraction));

        double distance = @this.GetLength() * fraction;

        return @this.GetPointAtDistance(distance, true);
    }

    /// <summary>
    /// Walks the edges, subtracting each edge length until the remaining distance fits inside one,
    /// then steps that far along its bearing from its start. Example: edges of 4 and 6 with
    /// fraction 0.5 give remaining 5; 4 &lt; 5 leaves 1, and 6 ≥ 1 puts the point 1 unit into the
    /// second edge. The fraction is not clamped, and when no edge absorbs the distance, as with no
    /// edges at all, an InvalidOperationException is thrown.
    /// </summary>
    public static Vector32 GetPointAtFraction(this ItemList @this, double fraction)
    {
        double remaining = @this.GetLength() * fraction;

        foreach (LineSegment segment in @this.GetEdges())
        {
            if (segment.ComputeDistance() < remaining)
            {
                remaining -= segment.ComputeDistance();
                continue;
            }

            return segment.start + VectorExtensions2.Scale(segment.ComputeBearing(), remaining);
        }

        throw new InvalidOperationException(StringResolver.ResolveString(-1973030358));
    }

    /// <summary>
    /// With clamp false, distances outside 0..length are extrapolated along the first or last
    /// segment's direction; those branches read two points, so the path needs at least two.
    /// Otherwise the distance is floored at 0 and walked through the edges, and if it outlasts
    /// every edge the last point is returned, which is how a clamped distance past the end lands on
    /// the end.
    /// </summary>
    public static Point2D GetPointAtDistance(this ReadOnlyFrameList @this, double distance, bool clamp)
    {
        if (distance < 0.0 && !clamp)
        {
            // Extend backwards past the start.
            UnitVector2 direction = GeometryHelper.Direction(@this[1], @this[0]);
            return @this[0] + VectorMath.Multiply(direction, Math.Abs(distance));
        }

        double length = @this.GetLength();

        if (distance > length && !clamp)
        {
            // Extend forwards past the end.
            Point2D last = @this.Last();
            UnitVector2 direction = GeometryHelper.Direction(@this[@this.Count - 2], last);
            return last + VectorMath.Multiply(direction, distance - length);
        }

        double remaining = Math.Max(0.0, distance);

        foreach (PointPair2 segment in @this.GetEdges())
        {
            if (segment.Length() < remaining)
                remaining -= segment.Length();
            else
                return segment.Start + VectorMath.Multiply(segment.Bearing(), remaining);
        }

        return @this[@this.Count - 1];
    }

    /// <summary>
    /// Keeps the first and last vertices and gives each interior vertex a height interpolated
    /// linearly between theirs by 2D distance travelled. Example: end heights 0 and 10 with 2D
    /// segments of 3 and 7 give the middle vertex 0 + 3 / 10 * 10 = 3. The list must not be empty
    /// since First and Last are read, and MakeValidRing can turn the result into null.
    /// </summary>
    public static ItemList InterpolateHeights(this ItemList @this)
    {
        Vector32 first = @this.First();
        Vector32 last = @this.Last();

        double startHeight = first.Z;
        double heightDelta = last.Z - startHeight;
        double totalLength = @this.ToPath().GetLength();
        double travelled = 0.0;

        List <Vector32> vertices = new List <Vector32>();

        vertices.Add(first);

        for (int i = 1; i < @this.Count - 1; ++i)
        {
            Vector32 vertex = @this[i];

            // Distance is measured in 2D to match totalLength, which comes from the 2D path.
            travelled += GeometryHelper.Distance(GeometryHelper.ToPoint2D(@this[i - 1]), GeometryHelper.ToPoint2D(vertex));

            double height = startHeight + travelled / totalLength * heightDelta;

            vertices.Add(new Vector32(vertex.X, vertex.Y, height));
        }

        vertices.Add(last);

        return MakeValidRing(vertices);
    }

    /// <summary>
    /// A two-vertex list with equal ends does not count as closed; at least three vertices are
    /// needed.
    /// </summary>
    public static bool IsClosed(this ItemList @this)
    {
        return @this != null && @this.Count > 2 && @this[0] == @this[@this.Count - 1];
    }

    public static bool HasIntersections(this ReadOnlyFrameList @this)
    {
        return HasIntersections(@this.GetEdges());
    }

    /// <summary>
    /// Edges of all paths share one index, so crossings between different paths count as well as
    /// within one; a null array gives false.
    /// </summary>
    public static bool HasIntersections(ReadOnlyFrameList[] paths)
    {
        List <PointPair2> segments = new List <PointPair2>();

        if (paths != null)
        {
            foreach (ReadOnlyFrameList path in paths)
                segments.AddRange(path.GetEdges());
        }

        return HasIntersections(segments);
    }

    /// <summary>
    /// Each ring is projected to a 2D path first; the array must not be null, since Select is
    /// called on it directly.
    /// </summary>
    public static bool HasIntersections(ItemList[] rings)
    {
        return HasIntersections(rings.Select(ring => ring.ToPath()).ToArray());
    }

    public static bool HasIntersections(this ItemList @this)
    {
        return @this.ToPath().HasIntersections();
    }

    /// <summary>
    /// Tries start to start, start to end, end to start and end to end, in that order, within
    /// 0.001, and uses the first match. The meeting point is removed from one path so only the
    /// other's copy remains. No match gives null, and MakeValidPath can also return null.
    /// </summary>
    public static ReadOnlyFrameList JoinPaths(ReadOnlyFrameList first, ReadOnlyFrameList second)
    {
        Point2D firstStart = first.First();
        Point2D firstEnd = first.Last();
        Point2D secondStart = second.First();
        Point2D secondEnd = second.Last();

        List <Point2D> firstPoints = first.ToPointList().ToList();
        List <Point2D> secondPoints = second.ToPointList().ToList();

        double tolerance = 0.001;

        // Example: first A, B, C and second A, D: dropping A and reversing gives C, B, then
        // appending gives C, B, A, D.
        if (GeometryHelper.Distance(firstStart, secondStart) <= tolerance)
        {
            firstPoints.RemoveAt(0);
            firstPoints.Reverse();
            firstPoints.AddRange(secondPoints);
            return MakeValidPath(firstPoints);
        }

        if (GeometryHelper.Distance(firstStart, secondEnd) <= tolerance)
        {
            firstPoints.RemoveAt(0);
            secondPoints.AddRange(firstPoints);
            return MakeValidPath(secondPoints);
        }

        if (GeometryHelper.Distance(firstEnd, secondStart) <= tolerance)
        {
            secondPoints.RemoveAt(0);
            firstPoints.AddRange(secondPoints);
            return MakeValidPath(firstPoints);
        }

        if (GeometryHelper.Distance(firstEnd, secondEnd) <= tolerance)
        {
            // Reversing puts the second path's end first, where it is removed: first A, B and
            // second C, B give A, B, C.
            secondPoints.Reverse();
            secondPoints.RemoveAt(0);
            firstPoints.AddRange(secondPoints);
            return MakeValidPath(firstPoints);
        }

        return null;
    }

    /// <summary>
    /// Lifts points to vertices at height 0, splits them with the vertex overload, then turns open
    /// parts back into paths and closed records into polygons through
    /// GeometryExtensions5.ToPolygon.
    /// </summary>
    public static Tuple <List <ReadOnlyFrameList>, List <ReadOnlyPointList>> SplitPath(IReadOnlyList <Point2D> points)
    {
        Tuple <List <ItemList>, List <ItemSequence>> split =
            SplitPath(points.Select(point => GeometryHelper.ToVector3(point, 0.0)).ToList());

        List <ReadOnlyFrameList> paths = split.Item1.Select(ring => ring.ToPath()).ToList();
        List <ReadOnlyPointList> polygons = split.Item2.Select(record => GeometryExtensions5.ToPolygon(record)).ToList();

        return new Tuple <List <ReadOnlyFrameList>, List <ReadOnlyPointList>>(paths, polygons);
    }

    public static Tuple <List <ItemList>, List <ItemSequence>> SplitPath(IReadOnlyList <Vector32> vertices)
    {
        List <ItemList> rings = new List <ItemList>();
        List <ItemSequence> records = new List <ItemSequence>();

        vertices = RemoveDuplicateVertices(vertices);

        // Fewer than two distinct positions give empty lists; exactly two give one open part.
        if (vertices.Count < 2)
            return new Tuple <List <ItemList>, List <ItemSequence>>(rings, records);

        if (vertices.Count == 2)
        {
            rings.Add(MakeValidRing(vertices));
            return new Tuple <List <ItemList>, List <ItemSequence>>(rings, records);
        }

        List <Point2D> points = vertices.Select(vertex => GeometryHelper.ToPoint2D(vertex)).ToList();
        HashSet <Point2D> visited = new HashSet <Point2D>();
        SegmentIndex index = new SegmentIndex();

        Rectangle2 bounds = GeometryExtensions.BoundsOf(points);
        // Cell size is a quarter of the average side: bounds 40 by 24 give 64 / 8 = 8, while 2 by
        // 2 gives 0.5, raised to 1.
        double cellSize = (bounds.GetWidth() + bounds.GetHeight()) / 8.0;
        cellSize = Math.Max(1.0, cellSize);

        SegmentIndex2 grid = new SegmentIndex2(cellSize, 100);

        visited.Add(points[0]);
        visited.Add(points[1]);

        PointPair2 firstSegment = new PointPair2(points[0], points[1]);

        List <Vector32> part = new List <Vector32>();

        part.Add(vertices[0]);
        part.Add(vertices[1]);

        index.Add2(firstSegment);
        grid.AddSite(firstSegment);

        for (int i = 2; i < vertices.Count; ++i)
        {
            Vector32 vertex = vertices[i];
            Point2D point = points[i];
            PointPair2 segment = new PointPair2(points[i - 1], point);

            bool accepted = false;

            // A point is refused if it was already visited in this part, if the grid reports a
            // site for the new segment, or if the segment index reports an intersection with
            // earlier segments.
            if (!visited.Contains(point) && !grid.HasNearestSite(segment, false) && !index.HasIntersection(segment))
                accepted = true;

            if (accepted)
            {
                visited.Add(point);
                grid.AddSite(segment);
                index.Add2(segment);
                part.Add(vertex);

                // The last vertex ends the walk, so the open part is flushed here.
                if (i == vertices.Count - 1)
                {
                    bool closes = point == GeometryHelper.ToPoint2D(part.First());
                    AddPart(part, closes);
                }
            }
            else
            {
                // A refused point equal to the part's first vertex closes the part; that closing
                // vertex is not added to the part passed on.
                bool closes = point == GeometryHelper.ToPoint2D(part.First());
                AddPart(part, closes);

                visited.Clear();
                grid = new SegmentIndex2(cellSize, 100);
                index = new SegmentIndex();
                part.Clear();

                // After a closing point the next part starts at that point, so i moves one ahead
                // and the restart segment runs from the closing point to the following vertex; if
                // the closing point was the last vertex, nothing is left.
                if (closes)
                {
                    ++i;

                    if (i == vertices.Count)
                        break;
                }

                // Otherwise the refused segment itself starts the new part, taking the place of
                // the first segment.
                PointPair2 restart = new PointPair2(points[i - 1], points[i]);

                visited.Add(restart.Start);
                visited.Add(restart.End);
                grid.AddSite(restart);
                index.Add2(restart);
                part.Add(vertices[i - 1]);
                part.Add(vertices[i]);

                // A restart on the final vertex leaves a two-vertex part that no later step would
                // flush.
                if (i == vertices.Count - 1)
                    AddPart(part, false);
            }
        }

        return new Tuple <List <ItemList>, List <ItemSequence>>(rings, records);

        // Closed parts become records through GeometryExtensions5.BuildRing, open parts go through
        // MakeValidRing into rings; a null from either is dropped.
        void AddPart(IReadOnlyList <Vector32> partVertices, bool closed)
        {
            if (closed)
            {
                ItemSequence record = GeometryExtensions5.BuildRing(partVertices);

                if (record != null)
                    records.Add(record);
            }
            else
            {
                ItemList ring = MakeValidRing(partVertices);

                if (ring != null)
                    rings.Add(ring);
            }
        }
    }

    /// <summary>
    /// Projects the point onto every edge and keeps the closest projection, the earlier edge
    /// winning ties; a path with no edges returns Point2D.Invalid() with distance double.MaxValue.
    /// </summary>
    public static (Point2D, double) FindNearestPoint(this ReadOnlyFrameList @this, Point2D point)
    {
        IReadOnlyList <PointPair2> segments = @this.GetEdges();

        Point2D nearest = Point2D.Invalid();
        double nearestDistance = double.MaxValue;

        foreach (PointPair2 segment in segments)
        {
            Point2D projected = GeometryExtensions3.ProjectPoint(segment, point, true);
            double distance = GeometryHelper.Distance(projected, point);

            if (distance < nearestDistance)
            {
                nearest = projected;
                nearestDistance = distance;
            }
        }

        return (nearest, nearestDistance);
    }

    /// <summary>
    /// Indexes all segments at once with GeometryExtensions3.BuildSegmentIndex and stops at the
    /// first segment for which HasNearestSite reports a hit; an empty list gives false.
    /// </summary>
    private static bool HasIntersections(IReadOnlyList <PointPair2> segments)
    {
        SegmentIndex2 index = GeometryExtensions3.BuildSegmentIndex(segments);

        foreach (PointPair2 segment in segments)
        {
            if (index.HasNearestSite(segment, false))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Of each run of vertices sharing a 2D position only the last is kept, so A at height 1, A at
    /// height 2, B becomes A at height 2, B. The last vertex is kept whenever the list is not
    /// empty.
    /// </summary>
    internal static List <Vector32> RemoveDuplicateVertices(IReadOnlyList <Vector32> vertices)
    {
        List <Vector32> list = new List <Vector32>();

        for (int i = 0; i < vertices.Count - 1; ++i)
        {
            Vector32 a = vertices[i];
            Vector32 b = vertices[i + 1];

            if (GeometryHelper.ToPoint2D(a) != GeometryHelper.ToPoint2D(b))     // Skip repeated positions.
                list.Add(a);
        }

        if (vertices.Count > 0)
            list.Add(vertices.Last());

        return list;
    }
}
