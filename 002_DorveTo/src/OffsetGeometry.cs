/*
 * Offsets 2D outlines and open lines by a signed width and rebuilds the results as features that
 * carry heights. Coordinates are scaled by 100000 into integer PaintSource points for
 * OffsetBuilder, offset, scaled back, simplified by CleanPolylines and, unless returnSingles is
 * set, merged by CutFillRegionBuilder. For open lines, SplitAroundPath then cuts the contour that
 * wraps the line into an open section on the requested side. It keeps other contours according to
 * which side their centroid lies on. The feature-level entry points finally give each output
 * vertex the averaged Z of the nearest input vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class OffsetGeometry
{
    /// <summary>Generates closed contours around the given boundary. Each contour takes its heights from the nearest vertices of the boundary.</summary>
    /// <param name="boundary">Original boundary to be surrounded by contours.</param>
    /// <param name="width">Offset distance. 0 will return a list containing the original boundary.</param>
    /// <param name="rounding">Joint type. Options: miter or round.</param>
    public static List<ItemSequence> OffsetPointFeatures(ItemSequence boundary, double width, AnalysisProfile rounding, bool returnSingles)
    {
        // Zero width returns before any conversion, so the caller gets the boundary instance
        // itself inside the list, not a rebuilt copy.
        if (width == 0d) return new List<ItemSequence>() { boundary };
        // The original boundary vertices also serve as the height source, so each offset vertex
        // takes its Z from whichever input vertices are nearest in plan.
        return ToItemSequences(OffsetPolygon(GeometryExtensions5.ToPolygon(boundary), width, rounding, returnSingles), boundary.ToList());
    }

    /// <summary>Generates a list of closed contours around the border of the given boundary.</summary>
    /// <param name="boundary">Original boundary.</param>
    /// <param name="width">Offset distance. 0 will return a list containing the original boundary.</param>
    public static List<ReadOnlyPointList> OffsetPolygon(ReadOnlyPointList boundary, double width, AnalysisProfile rounding, bool returnSingles)
    {
        if (width == 0d) return new List<ReadOnlyPointList>() { boundary };
        // Same 100000 factor as ToLong, so the width is measured on the integer grid that
        // OffsetBuilder works on; e.g. width 0.5 becomes 50000.
        double scaledWidth = width * 100000d;
        List<PaintSource> points = ToScaledPoints(boundary);
        JoinType joinType = ToJoinType(rounding);
        // The second argument is 1% of the scaled width's magnitude, e.g. width 0.5 gives 500, and
        // it is the same for positive and negative widths.
        OffsetBuilder builder = new OffsetBuilder(1d, Math.Abs(scaledWidth) * 0.01);
        builder.AddPath(points, joinType, OffsetEndType.ClosedPolygon);
        List<List<PaintSource>> solution = new List<List<PaintSource>>();
        // The signed width is passed here, unlike OffsetPolyline, which passes the magnitude and
        // leaves the choice of side to SplitAroundPath.
        builder.Execute(ref solution, scaledWidth);
        List<ReadOnlyPointList> result = ToPolylines(solution);
        // The width magnitude is handed on, and CleanPolylines derives its simplification
        // tolerance from it.
        result = CleanPolylines(result, Math.Abs(width));
        // With returnSingles true the individual contours are returned as they are; otherwise they
        // are combined into regions against the original boundary.
        if (!returnSingles) result = CutFillRegionBuilder.BuildRegions(result, boundary, width);
        return result;
    }

    /// <summary>Generates closed contours and open sections around the given line. Each result takes its heights from the nearest vertices of the line.</summary>
    /// <param name="line">Original line.</param>
    /// <param name="width">Offset distance. 0 will return no contours and a list containing the original line.</param>
    /// <param name="rounding">Joint type. Options: miter or round.</param>
    public static (List<ItemSequence>, List<ItemList>) OffsetLineFeatures(ItemList line, double width, AnalysisProfile rounding, bool returnSingles)
    {
        // With zero width nothing is enclosed, so the contour list is empty and the line itself is
        // the only section.
        if (width == 0d) return (new List<ItemSequence>(), new List<ItemList>() { line });
        (var contours, var sections) = OffsetPolyline(GeometryExtensions4.ToPath(line), width, rounding, returnSingles);
        // Built once and shared by both conversions, so contours and sections draw their heights
        // from the same vertex list.
        List<Vector32> vertices = line.ToList();
        return (ToItemSequences(contours, vertices), ToItemLists(sections, vertices));
    }

    public static (List<ReadOnlyPointList>, List<ReadOnlyFrameList>) OffsetPolyline(ReadOnlyFrameList path, double width, AnalysisProfile rounding, bool returnSingles)
    {
        if (width == 0d) return (new List<ReadOnlyPointList>(), new List<ReadOnlyFrameList>() { path });
        double scaledWidth = width * 100000d;
        JoinType joinType = ToJoinType(rounding);
        List<PaintSource> points = path.Select(ToScaled).ToList();
        OffsetBuilder builder = new OffsetBuilder(1d, Math.Abs(scaledWidth) * 0.01);
        builder.AddPath(points, joinType, OffsetEndType.OpenButt);
        List<List<PaintSource>> solution = new List<List<PaintSource>>();
        // Only the magnitude is offset; the sign of width is kept for SplitAroundPath, which uses
        // it to choose the side of the path that the result keeps.
        builder.Execute(ref solution, Math.Abs(scaledWidth));
        List<ReadOnlyPointList> result = ToPolylines(solution);
        result = CleanPolylines(result, Math.Abs(width));
        if (!returnSingles) result = CutFillRegionBuilder.BuildRegions(result, path, width);
        // The path needs at least two points here, because SplitAroundPath reads path[1] and
        // path[Count - 2].
        return SplitAroundPath(result, path, width);
    }

    private static JoinType ToJoinType(AnalysisProfile rounding)
    {
        // Only Miter and Round map to a join type; any other AnalysisProfile value throws
        // ArgumentOutOfRangeException.
        if (rounding == AnalysisProfile.Miter) return JoinType.Miter;
        if (rounding == AnalysisProfile.Round) return JoinType.Round;
        throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973029702), rounding, null);
    }

    /// <summary>
    /// Reports a point's side of the path, using the segment whose projected point lies nearest.
    /// The sign of the cross product between the vector from the projection to the point and the
    /// segment bearing decides, and a negative value counts as the negative side. Strict &lt; keeps
    /// the first segment on a tie, and a path with fewer than two points never enters the loop and
    /// yields false.
    /// </summary>
    private static bool LiesOnNegativeSide(ReadOnlyFrameList path, Point2D point)
    {
        bool result = false;
        double nearest = double.MaxValue;
        for (var index = 0; index < path.Count - 1; index++)
        {
            Point2D from = path[index];
            Point2D to = path[index + 1];
            PointPair2 segment = new PointPair2(from, to);
            Point2D projected = GeometryExtensions3.ProjectPoint(segment, point, true);
            double distance = GeometryHelper.Distance(projected, point);
            if (distance < nearest)
            {
                result = VectorMath.Cross(GeometryHelper.VectorBetween(projected, point), segment.Bearing()) < 0d;
                nearest = distance;
            }
        }
        return result;
    }

    private static List<ItemSequence> ToItemSequences(List<ReadOnlyPointList> polylines, List<Vector32> heights)
    {
        List<ItemSequence> result = new List<ItemSequence>();
        // Null polylines are skipped, and rings that BuildRing returns as null are dropped, so the
        // output can be shorter than the input.
        foreach (ReadOnlyPointList polyline in polylines)
        {
            if (polyline == null) continue;
            ItemSequence ring = GeometryExtensions5.BuildRing(AssignHeights(polyline, heights));
            if (ring != null) result.Add(ring);
        }
        return result;
    }

    private static List<ItemList> ToItemLists(List<ReadOnlyFrameList> paths, List<Vector32> heights)
    {
        List<ItemList> result = new List<ItemList>();
        // Mirrors ToItemSequences for open paths: null paths are skipped, and a path that
        // MakeValidRing turns into null is dropped.
        foreach (ReadOnlyFrameList path in paths)
        {
            if (path == null) continue;
            ItemList ring = GeometryExtensions4.MakeValidRing(AssignHeights(path, heights));
            if (ring != null) result.Add(ring);
        }
        return result;
    }

    private static List<Vector32> AssignHeights(IEnumerable<Point2D> points, List<Vector32> heights)
    {
        List<Vector32> result = new List<Vector32>();
        // Keeps each point's plan position and order and attaches the Z chosen by
        // SnapToNearestHeight.
        foreach (Point2D point in points)
        {
            result.Add(SnapToNearestHeight(heights, point));
        }
        return result;
    }

    /// <summary>Turns a list of vertex chains into a list of polylines</summary>
    /// <param name="sections">List of sections, i.e. vertex chains</param>
    private static List<ReadOnlyPointList> ToPolylines(List<List<PaintSource>> sections)
    {
        return sections.Select(ToPolyline).ToList();
    }

    private static List<ReadOnlyPointList> CleanPolylines(List<ReadOnlyPointList> polylines, double width)
    {
        List<ReadOnlyPointList> result = new List<ReadOnlyPointList>();
        // Half of 1% of the width, e.g. width 2 gives a tolerance of 0.01; polylines that come
        // back null are dropped.
        double tolerance = width * 0.01 / 2d;
        foreach (ReadOnlyPointList polyline in polylines)
        {
            ReadOnlyPointList cleaned = DelayedOperations.RunWithDelay(polyline, tolerance, null);
            if (cleaned != null) result.Add(cleaned);
        }
        return result;
    }

    /// <summary>
    /// Splits the offset contours of an open path into closed rings and open sections. Four
    /// perpendicular probe lines, each as long as the width, stand on both sides of the path's
    /// start and end. The first contour that contains the midpoint of the first segment is taken as
    /// the one wrapping the path, and its vertices that touch those lines mark where to cut it.
    /// Every other contour is kept whole only when its centroid lies on the side given by width's
    /// sign.
    /// </summary>
    private static (List<ReadOnlyPointList>, List<ReadOnlyFrameList>) SplitAroundPath(IReadOnlyList<ReadOnlyPointList> contours, ReadOnlyFrameList path, double width)
    {
        // The sign is captured before width is replaced by its magnitude, which the probe lines
        // need as their length.
        bool isNegative = width < 0d;
        width = Math.Abs(width);
        List<ReadOnlyPointList> closed = new List<ReadOnlyPointList>();
        List<ReadOnlyFrameList> open = new List<ReadOnlyFrameList>();
        //construct two vertical lines to the left and right of the start and end points of the boundary.
        Point2D start = path[0];
        Point2D second = path[1];
        UnitVector2 direction = GeometryHelper.Direction(start, second);
        Vector2D startRight = VectorMath.Scale(direction.Right, width);
        Vector2D startLeft = -startRight;
        PointPair2 startLeftLine = new PointPair2(start, start + startLeft);
        PointPair2 startRightLine = new PointPair2(start, start + startRight);
        Point2D end = path.Last();
        direction = GeometryHelper.Direction(path[path.Count - 2], end);
        Vector2D endRight = VectorMath.Scale(direction.Right, width);
        Vector2D endLeft = -endRight;
        PointPair2 endLeftLine = new PointPair2(end, end + endLeft);
        PointPair2 endRightLine = new PointPair2(end, end + endRight);
        // The midpoint of the first segment lies on the path, so it falls inside the contour that
        // wraps the path.
        Point2D probe = GeometryHelper.Midpoint(path[0], path[1]);
        bool found = false;
        foreach (ReadOnlyPointList contour in contours)
        {
            // The found flag limits cutting to the first contour that contains the probe; any
            // later contour containing it goes through the side test instead.
            if (!found && GeometryExtensions5.ContainsPointWithTolerance(contour, probe))
            {
                //check each point in the boundaries against the 4 lines.
                //if one is within the specified distance, the line is separated.
                //the separation formulation accounts for the direction of the line being followed.
                ReadOnlyPointList ring = GeometryExtensions5.ReverseIfNotConvex(contour);
                // Comparing last points detects whether ReverseIfNotConvex flipped the vertex
                // order, which swaps which side's section is wanted further down.
                bool reversed = contour.Last() != ring.Last();
                // Extents start at negative infinity and indices at -1, so the first vertex that
                // qualifies for a line always sets both.
                double startLeftExtent = double.NegativeInfinity;
                double startRightExtent = double.NegativeInfinity;
                double endLeftExtent = double.NegativeInfinity;
                double endRightExtent = double.NegativeInfinity;
                int startLeftIndex = -1;
                int startRightIndex = -1;
                int endLeftIndex = -1;
                int endRightIndex = -1;
                for (var index = 0; index < ring.Count; index++)
                {
                    Point2D vertex = ring[index];
                    Vector2D fromStart = GeometryHelper.VectorBetween(start, vertex);
                    Vector2D fromEnd = GeometryHelper.VectorBetween(end, vertex);
                    Point2D onStartLeft = GeometryExtensions3.ProjectPoint(startLeftLine, vertex, true);
                    double startLeftDistance = GeometryHelper.Distance(onStartLeft, vertex);
                    Angle startLeftAngle = VectorMath.AngleBetween(fromStart, startLeft);
                    // A vertex counts as on a probe line if it lies within 0.01 of its projection
                    // onto that line, or within 1 while the Ordinate of the angle between the
                    // start-to-vertex vector and the line direction is below 0.0001.
                    if (startLeftDistance < 0.01 || (startLeftAngle.Ordinate < 0.0001 && startLeftDistance < 1d))
                    {
                        // The farthest qualifying vertex along the left line wins the left index.
                        // The same vertex also competes for the right index with its negated
                        // distance, so if no vertex reaches the right line, the right index goes
                        // to the left-line vertex nearest the start.
                        double along = GeometryHelper.Distance(onStartLeft, start);
                        if (along > startLeftExtent)
                        {
                            startLeftExtent = along;
                            startLeftIndex = index;
                        }
                        double opposite = -along;
                        if (opposite > startRightExtent)
                        {
                            startRightExtent = opposite;
                            startRightIndex = index;
                        }
                    }
                    Point2D onStartRight = GeometryExtensions3.ProjectPoint(startRightLine, vertex, true);
                    Angle startRightAngle = VectorMath.AngleBetween(fromStart, startRight);
                    double startRightDistance = GeometryHelper.Distance(onStartRight, vertex);

                    // Mirror of the left test, with the roles of the two start indices swapped.
                    if (startRightDistance < 0.01 || (startRightAngle.Ordinate < 0.0001 && startRightDistance < 1d))
                    {
                        double along = GeometryHelper.Distance(onStartRight, start);
                        if (along > startRightExtent)
                        {
                            startRightExtent = along;
                            startRightIndex = index;
                        }
                        double opposite = -along;
                        if (opposite > startLeftExtent)
                        {
                            startLeftExtent = opposite;
                            startLeftIndex = index;
                        }
                    }
                    Angle endLeftAngle = VectorMath.AngleBetween(fromEnd, endLeft);
                    Point2D onEndLeft = GeometryExtensions3.ProjectPoint(endLeftLine, vertex, true);
                    double endLeftDistance = GeometryHelper.Distance(onEndLeft, vertex);
                    // The end lines repeat the same scheme around the path's last point.
                    if (endLeftDistance < 0.01 || (endLeftAngle.Ordinate < 0.0001 && endLeftDistance < 1d))
                    {
                        double along = GeometryHelper.Distance(onEndLeft, end);
                        if (along > endLeftExtent)
                        {
                            endLeftExtent = along;
                            endLeftIndex = index;
                        }
                        double opposite = -along;
                        if (opposite > endRightExtent)
                        {
                            endRightExtent = opposite;
                            endRightIndex = index;
                        }
                    }
                    Angle endRightAngle = VectorMath.AngleBetween(fromEnd, endRight);
                    Point2D onEndRight = GeometryExtensions3.ProjectPoint(endRightLine, vertex, true);
                    double endRightDistance = GeometryHelper.Distance(onEndRight, vertex);
                    if (endRightDistance < 0.01 || (endRightAngle.Ordinate < 0.0001 && endRightDistance < 1d))
                    {
                        double along = GeometryHelper.Distance(onEndRight, end);
                        if (along > endRightExtent)
                        {
                            endRightExtent = along;
                            endRightIndex = index;
                        }
                        double opposite = -along;
                        if (opposite > endLeftExtent)
                        {
                            endLeftExtent = opposite;
                            endLeftIndex = index;
                        }
                    }
                }
                // Different end indices mean the contour can be cut across the end cap; equal
                // indices, including both being -1, mean there is no usable cut there.
                if (endLeftIndex != endRightIndex)
                {
                    if (startLeftIndex != startRightIndex)
                    {
                        // With both caps cut, the section on the requested side is taken: left
                        // start to left end, or right end to right start, with the choice inverted
                        // when the ring order was reversed.
                        if (reversed ? isNegative : !isNegative)
                        {
                            ReadOnlyFrameList section = ExtractSection(ring, startLeftIndex, endLeftIndex);
                            open.Add(section);
                        }
                        else
                        {
                            ReadOnlyFrameList section = ExtractSection(ring, endRightIndex, startRightIndex);
                            open.Add(section);
                        }
                    }
                    else
                    {
                        // Only the end could be cut, so the section runs around the end from the
                        // right line to the left line.
                        ReadOnlyFrameList section = ExtractSection(ring, endRightIndex, endLeftIndex);
                        open.Add(section);
                    }
                }
                else
                {
                    if (startLeftIndex != startRightIndex)
                    {
                        // Only the start could be cut, so the section runs around the start from
                        // the left line to the right line.
                        ReadOnlyFrameList section = ExtractSection(ring, startLeftIndex, startRightIndex);
                        open.Add(section);
                    }
                    else
                    {
                        // No cut was found at either end, so the unmodified contour is kept as
                        // closed.
                        closed.Add(contour);
                    }
                }
                found = true;
            }
            else
            {
                Point2D centroid = GeometryExtensions5.GetCentroid(contour);
                // Contours that do not wrap the path are kept only when their centroid is on the
                // side matching width's sign; the rest are discarded.
                if (LiesOnNegativeSide(path, centroid) == isNegative)
                {
                    closed.Add(contour);
                }
            }
        }
        return (closed, open);
    }

    /// <summary>
    /// Walks forward from fromIndex to toIndex, both included, wrapping past the last vertex; e.g.
    /// with 5 vertices, 3 to 1 gives vertices 3, 4, 0, 1. The do-while always takes at least one
    /// step, so equal indices yield the whole ring plus the start vertex again.
    /// </summary>
    private static ReadOnlyFrameList ExtractSection(ReadOnlyPointList ring, int fromIndex, int toIndex)
    {
        List<Point2D> points = new List<Point2D>();
        var index = fromIndex;
        points.Add(ring[index]);
        do
        {
            index = (index + 1) % ring.Count;
            points.Add(ring[index]);
        } while (index != toIndex);
        return GeometryExtensions4.MakeValidPath(points);
    }

    /// <summary>
    /// Returns the point with the average Z of all height vertices tied for nearest in plan. A
    /// vertex within 0.00001 of the current best distance joins the tie list without moving the
    /// best distance, while a clearly closer one restarts the list. E.g. two vertices at distance 3
    /// with Z 10 and 20 give Z 15. An empty height list makes Average throw
    /// InvalidOperationException.
    /// </summary>
    private static Vector32 SnapToNearestHeight(IReadOnlyList<Vector32> heights, Point2D point)
    {
        double nearest = double.MaxValue;
        List<double> candidates = new List<double>();
        foreach (Vector32 vertex in heights)
        {
            double distance = GeometryHelper.Distance(GeometryHelper.ToPoint2D(vertex), point);
            if (Math.Abs(distance - nearest) < 0.00001) candidates.Add(vertex.Z);
            else if (distance < nearest)
            {
                candidates.Clear();
                candidates.Add(vertex.Z);
                nearest = distance;
            }
        }
        double averageZ = candidates.Average();
        return GeometryHelper.ToVector(point, averageZ);
    }

    /// <summary>Turns a polyline into a collection of points</summary>
    private static List<PaintSource> ToScaledPoints(ReadOnlyPointList polyline)
    {
        return polyline.Select(ToScaled).ToList();
    }

    /// <summary>Turns a collection of points into a polyline</summary>
    private static ReadOnlyPointList ToPolyline(List<PaintSource> points)
    {
        return GeometryExtensions5.BuildPolygon(points.Select(FromScaled));
    }

    private static PaintSource ToScaled(Point2D point)
    {
        return new PaintSource(ToLong(point.X), ToLong(point.Y));
    }

    private static Point2D FromScaled(PaintSource point)
    {
        return new Point2D(ToDouble(point.X), ToDouble(point.Y));
    }

    /// <summary>Converts from doubles to longs</summary>
    private static long ToLong(double value)
    {
        // The cast truncates toward zero, so precision is 0.00001: 1.234567 becomes 123456 and
        // -1.234567 becomes -123456.
        return (long)(value * 100000d);
    }

    /// <summary>Converts from longs to doubles</summary>
    private static double ToDouble(long value)
    {
        // Inverse of ToLong; a round trip loses only the digits truncated beyond the fifth
        // decimal, e.g. 1.234567 comes back as 1.23456.
        return value / 100000d;
    }
}
