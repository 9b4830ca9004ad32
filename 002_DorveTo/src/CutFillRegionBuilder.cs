/*
 * Splits polygons by inserting extra vertices where offset rays cast from a path's vertices hit
 * polygon edges. The public overloads turn a closed polygon or an open line into a vertex list,
 * and the private BuildRegions passes it to FindSplitPoints. FindSplitPoints indexes every polygon
 * edge in a SegmentIndex2 and asks FindNearestCrossing for at most one hit per interior path
 * vertex. The hits are grouped by the edge they lie on, inserted into that edge in order of
 * distance, and each enlarged ring is rebuilt through BuildPolygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class CutFillRegionBuilder
{
    public static List<ReadOnlyPointList> BuildRegions(IReadOnlyList<ReadOnlyPointList> readOnlyPolygons, ReadOnlyPointList polygon, double bias)
    {
        // For a polygon A,B,C this gives C,A,B,C,A, so the interior-vertex loop visits A, B and C
        // with both neighbours present.
        List<Point2D> list = new List<Point2D>
        {
            polygon.Last()
        };
        list.AddRange(polygon);
        list.Add(polygon.First());
        // For convex polygons the bias is negated, so the ray is cast to the opposite side.
        if (GeometryExtensions5.IsConvex(polygon))
        {
            bias = -bias;
        }
        return BuildRegions(readOnlyPolygons, list, bias);
    }

    /// <summary>
    /// An open line is used as is, so its first and last vertices cast no ray.
    /// </summary>
    public static List<ReadOnlyPointList> BuildRegions(IReadOnlyList<ReadOnlyPointList> readOnlyPolygons, ReadOnlyFrameList line, double bias)
    {
        List<Point2D> vertices = line.ToList();
        return BuildRegions(readOnlyPolygons, vertices, bias);
    }
    private static List<ReadOnlyPointList> BuildRegions(IReadOnlyList<ReadOnlyPointList> readOnlyPolygons, List<Point2D> vertices, double bias)
    {
        IDictionary<PointPair2, List<Point2D>> dictionary = FindSplitPoints(readOnlyPolygons, vertices, bias);
        List<ReadOnlyPointList> list = new List<ReadOnlyPointList>();
        foreach (ReadOnlyPointList item in readOnlyPolygons)
        {
            List<Point2D> list2 = new List<Point2D>();
            for (int i = 0; i < item.Count; i++)
            {
                // The last vertex pairs with index 0 to close the ring.
                int index = ((i != item.Count - 1) ? (i + 1) : 0);
                Point2D extraEdge = item[i];
                Point2D edge = item[index];
                list2.Add(extraEdge);
                List<Point2D> list3 = new List<Point2D>();
                PointPair2 key = new PointPair2(extraEdge, edge);
                if (dictionary.ContainsKey(key))
                {
                    list3.AddRange(dictionary[key]);
                }
                // Both orientations are looked up, so a split point is found whichever endpoint
                // order its key carries.
                key = new PointPair2(edge, extraEdge);
                if (dictionary.ContainsKey(key))
                {
                    list3.AddRange(dictionary[key]);
                }
                // Inserted points are ordered by their PlanDistance value from the edge start so they stay
                // in order along the edge.
                List<Tuple<double, Point2D>> list4 = (from v in list3
                                                  select new Tuple<double, Point2D>(GeometryHelper.PlanDistance(v, extraEdge), v)).ToList();
                list4.Sort(CompareByDistance);
                foreach (Tuple<double, Point2D> item2 in list4)
                {
                    list2.Add(item2.Item2);
                }
            }
            // A null result is dropped, so the output can hold fewer regions than the input.
            ReadOnlyPointList region = GeometryExtensions5.BuildPolygon(list2);
            if (region != null)
            {
                list.Add(region);
            }
        }
        return list;
    }

    /// <summary>
    /// Only the distance is compared; List.Sort is unstable, so points at equal distance may come
    /// out in either order.
    /// </summary>
    internal static int CompareByDistance(Tuple<double, Point2D> a, Tuple<double, Point2D> b)
    {
        return a.Item1.CompareTo(b.Item1);
    }

    private static IDictionary<PointPair2, List<Point2D>> FindSplitPoints(IReadOnlyList<ReadOnlyPointList> readOnlyPolygons, List<Point2D> vertices, double bias)
    {
        // Polygon vertices and path vertices are gathered only to size the index bounds.
        List<Point2D> list = readOnlyPolygons.SelectMany(delegate (ReadOnlyPointList p)
        {
            IReadOnlyList<Point2D> result = GeometryExtensions5.ToPointList(p);
            return result;
        }).ToList();
        list.AddRange(vertices);
        Rectangle2 bounds = GeometryExtensions.BoundsOf(list);
        // The cell size is a sixteenth of height plus width; for example, bounds of 100 by 60 give
        // 10.
        SegmentIndex2 index = new SegmentIndex2((bounds.GetHeight() + bounds.GetWidth()) / 16.0, 50);
        index.AddSites(readOnlyPolygons.SelectMany((ReadOnlyPointList p) => GeometryExtensions5.GetEdges(p)));

        IDictionary<PointPair2, List<Point2D>> dictionary = new Dictionary<PointPair2, List<Point2D>>();
        // The end vertices are skipped because each ray needs both a previous and a next vertex.
        for (int i = 1; i < vertices.Count - 1; i++)
        {
            int previousIndex = i - 1;
            int nextIndex = i + 1;
            Point2D entry = vertices[previousIndex];
            Point2D q = vertices[i];
            Point2D entry2 = vertices[nextIndex];
            Tuple<PointPair2, Point2D> tuple = FindNearestCrossing(index, entry, q, entry2, bias);
            if (tuple != null)
            {
                // Several path vertices can hit the same edge, so their points accumulate in one
                // list.
                if (dictionary.ContainsKey(tuple.Item1))
                {
                    dictionary[tuple.Item1].Add(tuple.Item2);
                }
                else
                {
                    dictionary.Add(tuple.Item1, new List<Point2D> { tuple.Item2 });
                }
            }
        }
        return dictionary;
    }

    private static Tuple<PointPair2, Point2D> FindNearestCrossing(SegmentIndex2 grid, Point2D v0, Point2D v1, Point2D v2, double hb)
    {
        UnitVector2 o = GeometryHelper.Direction(v0, v1);
        UnitVector2 o2 = GeometryHelper.Direction(v1, v2);
        // The ray runs along the normalized sum of both directions' Right vectors, with length
        // bias × 1.1; for example, a bias of 2 gives 2.2.
        Vector2D offset = VectorMath.Scale(VectorMath.Normalize(o.Right + o2.Right), hb * 1.1);
        PointPair2 ray = new PointPair2(v1, v1 + offset);
        List<Tuple<PointPair2, Point2D>> list = grid.FindCandidates(ray, true);
        double num = double.MaxValue;
        Tuple<PointPair2, Point2D> result = null;
        foreach (Tuple<PointPair2, Point2D> item in list)
        {
            PointPair2 item2 = item.Item1;
            Point2D item3 = item.Item2;
            double num2 = GeometryHelper.PlanDistance(item3, v1);
            // Hits that coincide with an edge endpoint are ignored, and only a strictly closer hit
            // replaces the current best, so the first of equal distances is kept.
            if (num2 < num && item3 != item2.Start && item3 != item2.End)
            {
                num = num2;
                result = item;
            }
        }
        if (result != null)
        {
            double value = GeometryHelper.PlanDistance(v0, v1);
            // The tolerance is 10% of the two adjacent segment lengths combined; for example,
            // segments of 4 and 6 give 1.0.
            double eps = (GeometryHelper.PlanDistance(v2, v1) + value) * 0.1;
            double num3 = result.Item1.Length();
            double value2 = GeometryHelper.PlanDistance(result.Item1.Start, result.Item2);
            // A hit too close to either end of its edge is rejected; for example, on an edge of
            // length 10, a hit 0.5 from the start gives min(0.5, 9.5) = 0.5, which is below 1.0,
            // so null is returned.
            if (Math.Min(value2, num3 - value2) < eps)
            {
                result = null;
            }
        }
        return result;
    }
}
