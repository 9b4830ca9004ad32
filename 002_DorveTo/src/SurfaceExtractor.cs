using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Turns a survey plan into a triangulated surface. It returns null when there are too few points,
/// triangulation yields nothing, or any step throws.
/// </summary>
internal sealed class SurfaceExtractor : ISurfaceBuilder
{
    ColumnSet ISurfaceBuilder.Build(SurveyPlan plan)
    {
        // Exceptions are relayed rather than rethrown, so callers only ever see null on failure.
        try
        {
            IItemCollection collection = CreateCollection(plan);
            if (!HasEnoughPoints(collection))
            {
                return null;
            }

            IEntityCatalog catalog = Triangulate(collection);
            if (catalog == null)
            {
                return null;
            }

            return BuildColumnSet(catalog);
        }
        catch (Exception ex)
        {
            ExceptionRelay.Relay(ex);
            return null;
        }
    }

    private static bool HasEnoughPoints(IItemCollection collection)
    {
        if (collection == null)
        {
            return false;
        }

        // A triangle needs at least three points, so fewer makes triangulation pointless.
        return collection.GetFirstItems().Count >= 3;
    }

    /// <summary>
    /// Routes become free points, waypoints become edges, and markers become outlines. All are
    /// converted to ScaledPoint before being fed to the collection.
    /// </summary>
    private static IItemCollection CreateCollection(SurveyPlan plan)
    {
        List<ScaledPoint> points = plan.GetRoutes()
            .Select(p => new ScaledPoint(p.X, p.Y))
            .ToList();
        List<Edge> edges = plan.GetWaypoints()
            .Select(l => new Edge(new ScaledPoint(l.Start.X, l.Start.Y), new ScaledPoint(l.End.X, l.End.Y), 2))
            .ToList();
        List<Polygon2> polygons = plan.GetMarkers()
            .Select(ToPolygon)
            .ToList();
        return CreateCollection(points, edges, polygons);
    }

    private static Polygon2 ToPolygon(ReadOnlyPointList outline)
    {
        return new Polygon2(outline.Select(p => new ScaledPoint(p.X, p.Y)));
    }

    private static IItemCollection CreateCollection(IEnumerable<ScaledPoint> points, IEnumerable<Edge> edges, IEnumerable<Polygon2> polygons)
    {
        // A failure while feeding the collection yields null, which HasEnoughPoints then treats as
        // too few points.
        try
        {
            IItemCollection collection = new PolygonData();
            foreach (ScaledPoint point in points)
            {
                collection.Remove(point);
            }

            foreach (Edge edge in edges)
            {
                collection.Remove((IFeatureSource)edge, false);
            }

            foreach (Polygon2 polygon in polygons)
            {
                collection.Remove(polygon, true);
            }

            return collection;
        }
        catch (Exception ex)
        {
            ExceptionRelay.Relay(ex);
            return null;
        }
    }

    /// <summary>
    /// Set semantics drop repeated points, so the count shrinks only when duplicates exist.
    /// </summary>
    private static List<Point2D> GetDistinct(List<Point2D> points)
    {
        return new HashSet<Point2D>(points).ToList();
    }

    private static IEntityCatalog Triangulate(IItemCollection collection)
    {
        // Both flag values are passed into the triangulation call.
        FlagState flags = new FlagState();
        flags.SetIsDirty(true);
        flags.SetRetryCount(2);
        // The default triangulation takes no predicate or pool providers.
        Triangulator triangulator = new Triangulator(new TriangulationSettings(), null);
        return triangulator.Build(collection, flags);
    }

    /// <summary>
    /// Vertices that repeat are merged onto their first occurrence, and triangle corners are
    /// re-indexed to match.
    /// </summary>
    private static ColumnSet BuildColumnSet(IEntityCatalog catalog)
    {
        List<Point2D> vertices = catalog.GetBookmarks()
            .Select(v => new Point2D(v.GetX(), v.GetY()))
            .ToList();
        List<Point2D> distinct = GetDistinct(vertices);
        List<int> indices;

        // The merge path runs only when duplicates exist; otherwise indices are copied straight
        // through.
        if (distinct.Count != vertices.Count)
        {
            List<Point2D> duplicates = GetDuplicates(vertices);
            Dictionary<int, int> replacements = new Dictionary<int, int>();
            foreach (Point2D duplicate in duplicates)
            {
                List<int> matches = Enumerable.Range(0, vertices.Count)
                    .Where(i => vertices[i] == duplicate)
                    .ToList();
                int first = matches.First();
                foreach (int index in matches.Skip(1))
                {
                    // Each later copy maps to the first index of the same point. Add would throw
                    // if an index appeared twice, but each index matches only one point.
                    replacements.Add(index, first);
                }
            }

            List<int> removed = replacements.Keys.ToList();
            // Ascending order is required both by the RemoveAt offset below and by the early exit
            // in ShiftIndex.
            removed.Sort();
            for (int i = 0; i < removed.Count; i++)
            {
                // Each earlier removal shifts later positions down by one. With removed [2, 5],
                // index 2 is removed, then index 4, which held the original 5.
                vertices.RemoveAt(removed[i] - i);
            }

            indices = new List<int>();
            foreach (DataInfo face in catalog.GetAttachments())
            {
                int[] corners = new int[3];
                for (int corner = 0; corner < 3; corner++)
                {
                    int index = face.MapIndex(corner);
                    // The corner is first redirected to the surviving copy, then shifted past the
                    // removed slots.
                    corners[corner] = ShiftIndex(replacements.ContainsKey(index) ? replacements[index] : index, removed);
                }

                indices.Add(corners[0]);
                indices.Add(corners[1]);
                indices.Add(corners[2]);
            }

            return new ColumnSet(distinct, indices);
        }

        indices = new List<int>(catalog.GetAttachments().Count * 3);
        foreach (DataInfo face in catalog.GetAttachments())
        {
            indices.Add(face.MapIndex(0));
            indices.Add(face.MapIndex(1));
            indices.Add(face.MapIndex(2));
        }

        return new ColumnSet(vertices, indices);
    }

    private static List<Point2D> GetDuplicates(List<Point2D> points)
    {
        HashSet<Point2D> seen = new HashSet<Point2D>();
        HashSet<Point2D> duplicates = new HashSet<Point2D>();
        foreach (Point2D point in points)
        {
            if (!seen.Add(point))
            {
                duplicates.Add(point);
            }
        }

        return duplicates.ToList();
    }

    /// <summary>
    /// Maps an original index to its position after the sorted removed indices are taken out. With
    /// removed [2, 5], index 7 gives 5, index 4 gives 3, and index 2 gives -1.
    /// </summary>
    private static int ShiftIndex(int index, IList<int> removed)
    {
        int result = index;
        for (int i = 0; i < removed.Count; i++)
        {
            // Every removed index below this one pulls it down by one.
            if (removed[i] < index)
            {
                result--;
            }
            else
            {
                if (removed[i] == index)
                {
                    return -1;
                }

                // The list is sorted, so no later entry can affect the result.
                if (removed[i] > index)
                {
                    return result;
                }
            }
        }

        return result;
    }
}
