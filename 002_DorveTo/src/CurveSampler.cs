using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Samples short cross-section lines along a line
/// </summary>
internal static class CurveSampler
{
    /// <summary>
    /// Creates cross-section lines at both ends of the line, at a regular spacing along it and optionally at its inner vertices
    /// </summary>
    /// <param name="line">The line to sample</param>
    /// <param name="spacing">How far apart to put the cross sections along the line</param>
    /// <param name="width">The full width of each cross section</param>
    /// <param name="includeVertices">Whether to add a cross section at each inner vertex</param>
    /// <returns>The cross sections with their distance along the line, sorted by distance</returns>
    public static List<Tuple<ItemList, double>> SampleCurve(ItemList line, double spacing, double width, bool includeVertices)
    {
        // The line needs at least two points; with no edges, segments[0] below throws.
        IReadOnlyList<LineSegment> edges = GeometryExtensions4.GetEdges(line);
        List<PointPair2> segments = edges.Select(edge => GeometryExtensions3.ProjectTo2D(edge)).ToList();

        UnitVector2 startDirection = segments[0].Bearing();
        UnitVector2 endDirection = segments[segments.Count - 1].Bearing();

        var samples = new List<Tuple<ItemList, double>>();

        ItemList first = CreateCrossSection(line[0], startDirection, width);
        ItemList last = CreateCrossSection(line[line.Count - 1], endDirection, width);
        // Both ends are always sampled here, at 0 and at the full length, so the spaced samples
        // skip them.
        samples.Add(new Tuple<ItemList, double>(first, 0d));
        samples.Add(new Tuple<ItemList, double>(last, GeometryExtensions4.GetLength(line)));

        List<Tuple<ItemList, double>> spacedSamples = SampleAlongLine(line, spacing, width);
        samples.AddRange(spacedSamples);
        if (includeVertices)
        {
            List<Tuple<ItemList, double>> vertexSamples = SampleAtVertices(line, width);
            samples.AddRange(vertexSamples);
        }

        // Sorting after every sample is added interleaves vertex and spaced samples by distance.
        // List.Sort is unstable, so samples at equal distances may come out in either order.
        samples.Sort(CompareByDistance);

        return samples;
    }

    /// <summary>
    /// Creates a cross section at each inner vertex, facing the mean direction of the two adjoining segments
    /// </summary>
    /// <param name="line">The line to sample</param>
    /// <param name="width">The full width of each cross section</param>
    /// <returns></returns>
    private static List<Tuple<ItemList, double>> SampleAtVertices(ItemList line, double width)
    {
        var samples = new List<Tuple<ItemList, double>>();

        double distance = 0d;
        // Only inner vertices are sampled, since SampleCurve covers the ends. The distance sums 2D
        // point distances, so it is horizontal length.
        for (int i = 1; i < line.Count - 1; i++)
        {
            Point2D previous = GeometryHelper.ToPoint2D(line[i - 1]);
            Point2D current = GeometryHelper.ToPoint2D(line[i]);
            Point2D next = GeometryHelper.ToPoint2D(line[i + 1]);

            distance += GeometryHelper.Distance(previous, current);

            UnitVector2 incoming = VectorMath.ToCoordinate(GeometryHelper.VectorBetween(previous, current));
            UnitVector2 outgoing = VectorMath.ToCoordinate(GeometryHelper.VectorBetween(current, next));
            // The sum of the two unit directions points along the bisector of the turn. It is not
            // unit length; CreateCrossSection converts it to a UnitVector2.
            Vector2D direction = incoming + outgoing;

            ItemList section = CreateCrossSection(line[i], direction, width);
            samples.Add(new Tuple<ItemList, double>(section, distance));
        }

        return samples;
    }

    /// <summary>
    /// Creates cross sections at a regular spacing along the line
    /// </summary>
    /// <param name="line">The line to sample</param>
    /// <param name="spacing">Distance between two cross sections</param>
    /// <param name="width">The full width of each cross section</param>
    /// <returns></returns>
    private static List<Tuple<ItemList, double>> SampleAlongLine(ItemList line, double spacing, double width)
    {
        var samples = new List<Tuple<ItemList, double>>();

        // Starts one spacing in and stops strictly below the total, because 0 and the end come
        // from SampleCurve. Length 25 with spacing 10 gives 10 and 20. Spacing must be greater
        // than zero, or the distance never moves forward.
        double distance = spacing;
        double totalLength = GeometryExtensions4.GetLength(GeometryExtensions4.ToPath(line));
        List<LineSegment> edges = GeometryExtensions4.GetEdges(line).ToList();

        for (; distance < totalLength; distance += spacing)
        {
            //Find the point at the given distance and the segment that holds it
            Tuple<Vector32, int> location = PointAtDistance(edges, distance);
            Vector32 point = location.Item1;
            int index = location.Item2;

            PointPair2 segment = GeometryExtensions3.ProjectTo2D(edges[index]);
            UnitVector2 direction = segment.Bearing();

            ItemList section = CreateCrossSection(point, direction, width);
            samples.Add(new Tuple<ItemList, double>(section, distance));
        }

        return samples;
    }

    /// <summary>
    /// Creates a three point line through the given point, perpendicular to the given direction
    /// </summary>
    /// <param name="point">The center of the cross section</param>
    /// <param name="direction">The direction of the line at the point</param>
    /// <param name="width">The full width of the cross section</param>
    /// <returns></returns>
    private static ItemList CreateCrossSection(Vector32 point, IScaleProvider direction, double width)
    {
        UnitVector2 unit = VectorMath.ToCoordinate(direction);
        UnitVector2 left = unit.Left;
        UnitVector2 right = unit.Right;
        // Each end sits half the width from the center: width 10 puts one end 5 to the left and
        // one 5 to the right. Both ends take the center's Z.
        double halfWidth = width * 0.5;

        Point2D center = GeometryHelper.ToPoint2D(point);
        Point2D leftPoint = center + VectorMath.Scale(left, halfWidth);
        Point2D rightPoint = center + VectorMath.Scale(right, halfWidth);

        ItemList section = GeometryExtensions4.MakeValidRing(new List<Vector32>
        {
            new Vector32(leftPoint.X, leftPoint.Y, point.Z),
            point,
            new Vector32(rightPoint.X, rightPoint.Y, point.Z)
        });
        return section;
    }

    /// <summary>
    /// Sorts by ascending distance with null entries first; equal distances compare as 0.
    /// </summary>
    private static int CompareByDistance(Tuple<ItemList, double> a, Tuple<ItemList, double> b)
    {
        if (a == null)
        {
            return b == null ? 0 : -1;
        }
        if (b == null)
        {
            return 1;
        }

        if (a.Item2 < b.Item2)
        {
            return -1;
        }
        if (b.Item2 < a.Item2)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Finds the point at the given distance from the start of the segments
    /// </summary>
    /// <param name="edges">The segments of the line</param>
    /// <param name="distance">Distance from the start</param>
    /// <returns>The point and the index of the segment that holds it</returns>
    private static Tuple<Vector32, int> PointAtDistance(IList<LineSegment> edges, double distance)
    {
        List<PointPair2> segments = edges.Select(edge => GeometryExtensions3.ProjectTo2D(edge)).ToList();
        double totalLength = segments.Sum(segment => segment.Length());

        if (distance < 0d || distance > totalLength)
        {
            throw new ArgumentException(StringResolver.ResolveString(-1973151671));
        }

        // Subtracts whole segment lengths until the rest falls inside one segment. With lengths 3
        // and 4, distance 5 leaves 2 on the second segment, giving fraction 0.5 and index 1. A
        // distance that lands exactly on a vertex falls at the end of the earlier segment.
        for (int i = 0; i < edges.Count; i++)
        {
            double length = segments[i].Length();
            if (length < distance)
            {
                distance -= length;
            }
            else
            {
                // The fraction comes from the 2D length but scales the 3D edge, so Z is
                // interpolated linearly along horizontal distance.
                double fraction = distance / length;
                LineSegment edge = edges[i];
                return new Tuple<Vector32, int>(edge.start + VectorExtensions2.Scale(GeometryHelper.VectorBetween(edge.start, edge.end), fraction), i);
            }
        }

        throw new ArgumentException(StringResolver.ResolveString(-1973151671));
    }
}
