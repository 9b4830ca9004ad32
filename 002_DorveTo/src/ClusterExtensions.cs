using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Helpers that turn a face graph into point clusters and merge or grow faces while the ratio of
/// area to minimum-area bounding box stays high.
/// </summary>
internal static class ClusterExtensions
{
    public static List<ReadOnlyPointList> ToPointClusters(this MeshTopology graph)
    {
        List<ReadOnlyPointList> result = new List<ReadOnlyPointList>();
        foreach (var cycle in graph.GetPolygons())
        {
            result.Add(new ReadOnlyPointList(cycle.Select(i => graph.GetVertices()[i])));
        }
        return result;
    }
    public static ReadOnlyPointList GetClusterPoints(this MeshTopology graph, int index)
    {
        return GeometryExtensions5.BuildPolygon(graph.GetPolygons()[index].Select(i => graph.GetVertices()[i]));
    }

    /// <summary>
    /// Greedy merge: each pass joins the single pair of faces sharing an edge whose union has the
    /// best area-to-box ratio, and stops once the best ratio is no longer strictly above
    /// traingleQuality.
    /// </summary>
    public static MeshTopology MergeClusters(this MeshTopology graph, double traingleQuality)
    {
        MeshTopology b = graph;

        bool changing = true;
        while (changing)
        {
            // Starts below any real ratio, so the first shared edge always becomes the candidate;
            // with no shared edges edgeIndex stays -1 and the threshold test ends the loop.
            double maxShape = -1;
            int edgeIndex = -1;

            FacePath bestPoints = null;

            for (int i = 0; i < b.GetEdges().Count; i++)
            {
                EdgePolygons edge = b.GetEdgePolygons()[i];
                // Only edges bordered by exactly two faces can be merged; boundary edges are
                // skipped.
                if (edge.Count == 2)
                {
                    // 合并起来
                    var e1 = b.GetPolygons()[edge[0]];
                    var e2 = b.GetPolygons()[edge[1]];
                    HashSet<int> points = new HashSet<int>();
                    foreach (var p in e1)
                    {
                        points.Add(p);
                    }

                    foreach (var p in e2)
                    {
                        points.Add(p);
                    }

                    // The union is ordered by vertex index, not by walk order, so the merged face
                    // keeps its vertex set but not a boundary sequence.
                    List<int> sorted = points.ToList();
                    sorted.Sort();

                    ReadOnlyPointList polygon = new ReadOnlyPointList(sorted.Select(v => b.GetVertices()[v]));
                    var area = GeometryExtensions5.ComputeArea(polygon);
                    var shape = OrientedBoundingBoxSolver.ComputeMinimumAreaBox(polygon).GetArea();
                    // Example: a union of area 6 inside a minimum box of area 8 scores 0.75; a
                    // perfect rectangle scores 1.
                    double tq = area / shape;

                    if (tq > maxShape)
                    {
                        maxShape = tq;
                        edgeIndex = i;
                        bestPoints = new FacePath(sorted);
                    }
                }
            }

            if (maxShape > traingleQuality)
            {
                var edge = b.GetEdgePolygons()[edgeIndex];
                var index1 = Math.Max(edge[0], edge[1]);
                var index2 = Math.Min(edge[0], edge[1]);

                List<FacePath> li = new List<FacePath>(b.GetPolygons());
                // The larger index is removed first so the smaller index still points at the same
                // face afterwards.
                li.RemoveAt(index1);
                li.RemoveAt(index2);
                li.Add(bestPoints);

                // A new topology is built every pass, so edge and face indices are recomputed
                // before the next search.
                b = new MeshTopology(b.GetVertices(), li);
            }
            else
            {
                changing = false;
            }
        }
        return b;
    }

    /// <summary>
    /// Grows outward from face index and returns the polygon built from every vertex the grown
    /// region collected.
    /// </summary>
    public static ReadOnlyPointList GrowCluster(this MeshTopology graph, int index, double traingleQuality)
    {
        var polygons = FindPolygonIndices(graph, index, -1, traingleQuality);
        var (vs, es, _) = polygons;

        HashSet<int> result = es;

        List<Point2D> li = new List<Point2D>();

        // Vertices are taken in index order from the collected set, and BuildPolygon forms the
        // outline from them.
        for (int i = 0; i < graph.GetVertices().Count; i++)
        {
            if (result.Contains(i))
            {
                li.Add(graph.GetVertices()[i]);
            }
        }

        return GeometryExtensions5.BuildPolygon(li);
    }

    /// <summary>
    /// Returns the faces absorbed, their vertices and the summed area; from is the edge just
    /// crossed, so the search does not step straight back.
    /// </summary>
    private static Tuple<HashSet<int>, HashSet<int>, double> FindPolygonIndices(MeshTopology b, int begin, int from, double traingleQuality)
    {
        // Each neighbour is grown recursively first, so a candidate is a whole subtree of faces,
        // not one face.
        List<Tuple<HashSet<int>, HashSet<int>, double>> neighbors = GetNeighbors(b, begin, from, traingleQuality);

        var originalPolygon = b.GetClusterPoints(begin);
        var oA = GeometryExtensions5.ComputeArea(originalPolygon);
        var oB = OrientedBoundingBoxSolver.ComputeMinimumAreaBox(originalPolygon).GetArea();
        var isq = oA / oB;

        HashSet<int> bestNs = new HashSet<int>();
        bestNs.Add(begin);

        HashSet<int> bestPoints = new HashSet<int>(b.GetPolygons()[begin]);

        var finding = true;

        while (finding)
        {
            var points = bestPoints.Select(i => b.GetVertices()[i]).ToHashSet();
            int best = -1;
            double maxShape = -1;
            double maxArea = -1;
            for (int i = 0; i < neighbors.Count; i++)
            {
                var nps = new HashSet<Point2D>(points);
                foreach (var p1 in neighbors[i].Item2)
                {
                    nps.Add(b.GetVertices()[p1]);
                }

                // Areas are added rather than recomputed from the union, which assumes absorbed
                // regions do not overlap.
                var currentArea = oA + neighbors[i].Item3;
                var currentBounds = OrientedBoundingBoxSolver.ComputeMinimumAreaBox(nps).GetArea();
                var currentTq = currentArea / currentBounds;
                if (currentTq > maxShape)
                {
                    maxShape = currentTq;
                    maxArea = currentArea;
                    best = i;
                }
            }

            // A candidate is accepted if it keeps the ratio from falling or still meets
            // traingleQuality, so the region can get less compact while above the threshold.
            if (maxShape >= isq || maxShape >= traingleQuality)
            {
                isq = maxShape;
                oA = maxArea;
                foreach (var p in neighbors[best].Item1)
                {
                    bestNs.Add(p);
                }
                foreach (var p in neighbors[best].Item2)
                {
                    bestPoints.Add(p);
                }

                // Each subtree is absorbed at most once; the loop ends when none is left because
                // maxShape then stays -1.
                neighbors.RemoveAt(best);
            }
            else
            {
                finding = false;
            }
        }

        return new Tuple<HashSet<int>, HashSet<int>, double>(bestNs, bestPoints, oA);
    }

    private static List<Tuple<HashSet<int>, HashSet<int>, double>> GetNeighbors(MeshTopology b, int current, int from, double traingleQuality)
    {
        List<Tuple<HashSet<int>, HashSet<int>, double>> tuples = new List<Tuple<HashSet<int>, HashSet<int>, double>>();
        foreach (int nextBegin in b.GetPolygonEdges()[current])
        {
            if (nextBegin == from)
            {
                continue;
            }
            EdgePolygons edge = b.GetEdgePolygons()[nextBegin];
            // Edges with one face are boundary edges and have no neighbour to cross into.
            if (edge.Count != 1)
            {
                var next = edge[0] == current ? edge[1] : edge[0];
                tuples.Add(FindPolygonIndices(b, next, nextBegin, traingleQuality));
            }
        }
        return tuples;
    }
}
