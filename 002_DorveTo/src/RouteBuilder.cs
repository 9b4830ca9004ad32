using System.Collections.Generic;
using System.Linq;

internal static class RouteBuilder
{
    /// <summary>
    /// Joins pieces into one closed ring and gives each ring point the lowest Z seen at that 2D
    /// position.
    /// </summary>
    public static ItemSequence BuildRoute(IEnumerable<ItemList> items)
    {
        IDictionary<Point2D, Vector32> lowest = new Dictionary<Point2D, Vector32>();
        foreach (ItemList item in items)
        {
            foreach (Vector32 vertex in GeometryExtensions4.ToVertexList(item))
            {
                Point2D key = GeometryHelper.ToPoint2D(vertex);
                if (lowest.ContainsKey(key))
                {
                    if (vertex.Z < lowest[key].Z)
                    {
                        lowest[key] = vertex;
                    }
                }
                else
                {
                    lowest.Add(key, vertex);
                }
            }
        }

        // Null when the pieces cannot form a single valid ring.
        ReadOnlyPointList ring = ReduceChain(items.Select(item => GeometryExtensions4.ToPath(item)));
        if (ring == null)
        {
            return null;
        }

        // Every ring point must be a vertex of some piece, or the dictionary lookup throws.
        return GeometryExtensions5.BuildRing(GeometryExtensions5.ToPointList(ring).Select(point => lowest[point]));
    }

    /// <summary>
    /// Joins chains at shared endpoints; if they stay open, adds the shortest bridging segments
    /// until one closed chain results.
    /// </summary>
    public static ReadOnlyPointList ReduceChain(IEnumerable<ReadOnlyFrameList> chains)
    {
        var endpoints = new Dictionary<Point2D, ReadOnlyFrameList>();
        List<ReadOnlyFrameList> list = chains.ToList();
        ReadOnlyFrameList closed = null;

        for (int i = 0; i < list.Count; i++)
        {
            closed = Connect(endpoints, list[i]);
            // A closed loop before the last chain means the pieces form more than one loop, which
            // is rejected.
            if (closed != null && i < list.Count - 1)
            {
                return null;
            }
        }

        if (closed != null)
        {
            return GeometryExtensions5.BuildPolygon(closed);
        }

        ReadOnlyFrameList result = null;
        while (result == null)
        {
            List<Point2D> keys = endpoints.Keys.ToList();
            double shortest = double.MaxValue;
            PointPair2 best = default(PointPair2);

            for (int m = 0; m < keys.Count - 1; m++)
            {
                Point2D from = keys[m];
                for (int p = m + 1; p < keys.Count; p++)
                {
                    Point2D to = keys[p];
                    // Bridges join ends of different chains, except when one chain remains, when
                    // its own two ends are closed together.
                    if (!ReferenceEquals(endpoints[from], endpoints[to]) || endpoints.Count == 2)
                    {
                        var pair = new PointPair2(from, to);
                        if (pair.Length() < shortest)
                        {
                            shortest = pair.Length();
                            best = pair;
                        }
                    }
                }
            }

            ReadOnlyFrameList connector = GeometryExtensions4.MakeValidPath(new List<Point2D> { best.Start, best.End });
            result = Connect(endpoints, connector);
            // With fewer than two open ends nothing more can be bridged, so the loop stops.
            if (result == null && endpoints.Count < 2)
            {
                return null;
            }
        }

        ReadOnlyPointList polygon = GeometryExtensions5.BuildPolygon(GeometryExtensions4.ToPointList(result));
        if (polygon == null)
        {
            return null;
        }

        // A polygon for which IsSimple is false is discarded and null returned.
        if (!GeometryExtensions5.IsSimple(polygon))
        {
            polygon = null;
        }

        return polygon;
    }

    /// <summary>
    /// Joins a chain to any stored chain sharing an end and recurses on the result; returns the
    /// chain once it closes on itself, else null.
    /// </summary>
    private static ReadOnlyFrameList Connect(Dictionary<Point2D, ReadOnlyFrameList> endpoints, ReadOnlyFrameList chain)
    {
        if (chain == null)
        {
            return null;
        }

        Point2D first = chain.First();
        Point2D last = chain.Last();

        if (first == last)
        {
            // A closed chain counts only if no other open chains are left.
            if (!endpoints.Any())
            {
                return chain;
            }
            return null;
        }

        if (endpoints.ContainsKey(first))
        {
            ReadOnlyFrameList other = endpoints[first];
            endpoints.Remove(other.First());
            endpoints.Remove(other.Last());
            ReadOnlyFrameList joined = GeometryExtensions4.JoinPaths(chain, other);
            return Connect(endpoints, joined);
        }

        if (endpoints.ContainsKey(last))
        {
            ReadOnlyFrameList other = endpoints[last];
            endpoints.Remove(other.First());
            endpoints.Remove(other.Last());
            ReadOnlyFrameList joined = GeometryExtensions4.JoinPaths(chain, other);
            return Connect(endpoints, joined);
        }

        // Both ends point to the same chain so either end finds it.
        endpoints.Add(first, chain);
        endpoints.Add(last, chain);
        return null;
    }
}
