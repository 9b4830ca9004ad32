using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

/// <summary>
/// The triangle mesh: its vertices (numbered in input order), its counter-clockwise triangles,
/// the edges that are held as segments, and the hole points. It starts as the Delaunay
/// triangulation of the vertices (through NetTopologySuite), takes the segments in by edge flips,
/// and then removes the triangles of the holes and, unless the hull is kept, those outside the
/// segments.
/// </summary>
internal sealed class ITriangleSource : IEntityCatalog
{
    private static readonly ProviderFactory2 Predicates = ProviderFactory2.Create();

    private readonly ProviderPair providers;
    private readonly List<ScaledPoint> vertices = new List<ScaledPoint>();
    private readonly Dictionary<(double, double), int> vertexAt = new Dictionary<(double, double), int>();
    private readonly List<int[]> triangles = new List<int[]>();
    private readonly Dictionary<(int, int), int> edgeOwner = new Dictionary<(int, int), int>();
    private readonly HashSet<(int, int)> segments = new HashSet<(int, int)>();
    private readonly List<Point2D4> holes = new List<Point2D4>();
    private Annotator annotator;

    public ITriangleSource(ProviderPair providers)
    {
        this.providers = providers;
    }

    public void SetAnnotator(Annotator annotator)
    {
        this.annotator = annotator;
    }

    /// <summary>
    /// Numbers the vertices and triangulates them. Vertices at one place share the triangles of
    /// the first of them; fewer than three distinct places, or all on one line, give no triangles.
    /// </summary>
    internal void Load(IList<ScaledPoint> points)
    {
        List<Coordinate> sites = NumberVertices(points);
        if (sites.Count < 3)
        {
            return;
        }
        DelaunayTriangulationBuilder builder = new DelaunayTriangulationBuilder();
        builder.SetSites(sites);
        foreach (Coordinate[] corners in builder.GetSubdivision().GetTriangleCoordinates(false))
        {
            if (vertexAt.TryGetValue((corners[0].X, corners[0].Y), out int a)
                && vertexAt.TryGetValue((corners[1].X, corners[1].Y), out int b)
                && vertexAt.TryGetValue((corners[2].X, corners[2].Y), out int c))
            {
                AddCounterClockwise(a, b, c);
            }
        }
    }

    /// <summary>
    /// Numbers the vertices and takes the given triangles over them by their corner numbers, as
    /// they are; one given clockwise is turned counter-clockwise, and one without area is left out.
    /// </summary>
    internal void Load(IList<ScaledPoint> points, IEnumerable<IScalarSettings> given)
    {
        NumberVertices(points);
        foreach (IScalarSettings triangle in given)
        {
            AddCounterClockwise(triangle.MapIndex(0), triangle.MapIndex(1), triangle.MapIndex(2));
        }
    }

    /// <summary>
    /// Clears the mesh and takes the points in as its vertices, numbered in order; the first
    /// vertex at each place stands for that place. Gives the places, one each.
    /// </summary>
    private List<Coordinate> NumberVertices(IList<ScaledPoint> points)
    {
        Clear();
        List<Coordinate> sites = new List<Coordinate>();
        for (int i = 0; i < points.Count; i++)
        {
            ScaledPoint point = points[i];
            point.Index = i;
            vertices.Add(point);
            if (!vertexAt.ContainsKey((point.X, point.Y)))
            {
                vertexAt.Add((point.X, point.Y), i);
                sites.Add(new Coordinate(point.X, point.Y));
            }
        }
        return sites;
    }

    /// <summary>
    /// Adds the triangle turned counter-clockwise; one without area is left out.
    /// </summary>
    private void AddCounterClockwise(int a, int b, int c)
    {
        double orientation = Orient(a, b, c);
        if (orientation > 0d)
        {
            AddTriangle(a, b, c);
        }
        else if (orientation < 0d)
        {
            AddTriangle(a, c, b);
        }
    }

    /// <summary>
    /// The mesh vertex at a point's place, or -1.
    /// </summary>
    internal int FindVertex(Point2D4 point)
    {
        return vertexAt.TryGetValue((point.X, point.Y), out int index) ? index : -1;
    }

    /// <summary>
    /// Takes the segments in as edges of the mesh, then removes the triangles that the hole points
    /// reach and, when the hull is not kept and there are segments, those that the hull reaches,
    /// in both cases without crossing a segment.
    /// </summary>
    internal void ApplyConstraints(IEnumerable<(int, int)> newSegments, IEnumerable<Point2D4> holePoints, bool keepHull)
    {
        foreach ((int start, int end) in newSegments)
        {
            InsertSegment(start, end, 0);
        }
        holes.AddRange(holePoints);
        HashSet<int> removed = new HashSet<int>();
        if (!keepHull && segments.Count > 0)
        {
            for (int t = 0; t < triangles.Count; t++)
            {
                int[] tri = triangles[t];
                for (int k = 0; k < 3; k++)
                {
                    int a = tri[k], b = tri[(k + 1) % 3];
                    if (!edgeOwner.ContainsKey((b, a)) && !segments.Contains(Key(a, b)))
                    {
                        removed.Add(t);
                    }
                }
            }
        }
        foreach (Point2D4 hole in holes)
        {
            int t = FindTriangle(hole.X, hole.Y);
            if (t >= 0)
            {
                removed.Add(t);
            }
        }
        Queue<int> spread = new Queue<int>(removed);
        while (spread.Count > 0)
        {
            int[] tri = triangles[spread.Dequeue()];
            for (int k = 0; k < 3; k++)
            {
                int a = tri[k], b = tri[(k + 1) % 3];
                if (!segments.Contains(Key(a, b)) && edgeOwner.TryGetValue((b, a), out int neighbour) && removed.Add(neighbour))
                {
                    spread.Enqueue(neighbour);
                }
            }
        }
        List<int[]> kept = triangles.Where((tri, t) => !removed.Contains(t)).ToList();
        triangles.Clear();
        edgeOwner.Clear();
        foreach (int[] tri in kept)
        {
            AddTriangle(tri[0], tri[1], tri[2]);
        }
    }

    public ICollection<ScaledPoint> GetBookmarks() => vertices;

    public IEnumerable<IntTriple> GetNotes()
    {
        foreach (KeyValuePair<(int, int), int> edge in edgeOwner)
        {
            (int a, int b) = edge.Key;
            // Each inner edge is owned by both its triangles; it is listed once, from its lower
            // end, and a hull edge from the one triangle that has it.
            if (a < b || !edgeOwner.ContainsKey((b, a)))
            {
                yield return new IntTriple(a, b, segments.Contains(Key(a, b)) ? 1 : 0);
            }
        }
    }

    public ICollection<NodeStorage> GetTags()
    {
        List<NodeStorage> result = new List<NodeStorage>();
        foreach ((int a, int b) in segments)
        {
            NodeStorage segment = new NodeStorage();
            segment.HashValue = result.Count;
            segment.Segments[0] = vertices[a];
            segment.Segments[1] = vertices[b];
            result.Add(segment);
        }
        return result;
    }

    public ICollection<DataInfo> GetAttachments()
    {
        List<DataInfo> result = new List<DataInfo>(triangles.Count);
        for (int t = 0; t < triangles.Count; t++)
        {
            DataInfo triangle = new DataInfo();
            triangle.Id = t;
            triangle.Vertices[0] = vertices[triangles[t][0]];
            triangle.Vertices[1] = vertices[triangles[t][1]];
            triangle.Vertices[2] = vertices[triangles[t][2]];
            result.Add(triangle);
        }
        return result;
    }

    public IList<Point2D4> GetHistory() => holes;

    public Bounds GetSummary()
    {
        Bounds bounds = new Bounds();
        bounds.Include(vertices);
        return bounds;
    }

    public void Clear()
    {
        vertices.Clear();
        vertexAt.Clear();
        triangles.Clear();
        edgeOwner.Clear();
        segments.Clear();
        holes.Clear();
    }

    /// <summary>
    /// Refines the mesh to the quality style through its annotator.
    /// </summary>
    public void SetFlag(Style2 style, bool enabled)
    {
        if (annotator == null)
        {
            annotator = new Annotator(this, providers);
        }
        annotator.ApplyStyle(style, enabled);
    }

    private static (int, int) Key(int a, int b) => a < b ? (a, b) : (b, a);

    private void AddTriangle(int a, int b, int c)
    {
        int t = triangles.Count;
        triangles.Add(new[] { a, b, c });
        edgeOwner[(a, b)] = t;
        edgeOwner[(b, c)] = t;
        edgeOwner[(c, a)] = t;
    }

    private void SetTriangle(int t, int a, int b, int c)
    {
        int[] old = triangles[t];
        for (int k = 0; k < 3; k++)
        {
            (int, int) edge = (old[k], old[(k + 1) % 3]);
            if (edgeOwner.TryGetValue(edge, out int owner) && owner == t)
            {
                edgeOwner.Remove(edge);
            }
        }
        triangles[t] = new[] { a, b, c };
        edgeOwner[(a, b)] = t;
        edgeOwner[(b, c)] = t;
        edgeOwner[(c, a)] = t;
    }

    private static int Opposite(int[] tri, int a, int b)
    {
        return tri.First(v => v != a && v != b);
    }

    private double Orient(int a, int b, int c) => Predicates.Orientation(vertices[a], vertices[b], vertices[c]);

    /// <summary>
    /// True when the segments a-b and c-d cross at a point inside both.
    /// </summary>
    private bool Crosses(int a, int b, int c, int d)
    {
        double o1 = Orient(a, b, c), o2 = Orient(a, b, d);
        double o3 = Orient(c, d, a), o4 = Orient(c, d, b);
        return ((o1 > 0d && o2 < 0d) || (o1 < 0d && o2 > 0d)) && ((o3 > 0d && o4 < 0d) || (o3 < 0d && o4 > 0d));
    }

    /// <summary>
    /// Flips the edge a-b shared by two triangles into the other diagonal of their quad; returns
    /// the new edge, or null when the quad is not convex (or the edge has one triangle).
    /// </summary>
    private (int, int)? Flip(int a, int b)
    {
        if (!edgeOwner.TryGetValue((a, b), out int t1) || !edgeOwner.TryGetValue((b, a), out int t2))
        {
            return null;
        }
        int p = Opposite(triangles[t1], a, b);
        int q = Opposite(triangles[t2], a, b);
        // The quad a, q, b, p is convex when a and b lie on either side of p-q.
        double oa = Orient(p, q, a), ob = Orient(p, q, b);
        if (!((oa > 0d && ob < 0d) || (oa < 0d && ob > 0d)))
        {
            return null;
        }
        SetTriangle(t1, a, q, p);
        SetTriangle(t2, q, b, p);
        return (p, q);
    }

    private void InsertSegment(int a, int b, int depth)
    {
        if (a < 0 || b < 0)
        {
            return;
        }
        a = vertexAt[(vertices[a].X, vertices[a].Y)];
        b = vertexAt[(vertices[b].X, vertices[b].Y)];
        if (a == b)
        {
            return;
        }
        if (edgeOwner.ContainsKey((a, b)) || edgeOwner.ContainsKey((b, a)))
        {
            segments.Add(Key(a, b));
            return;
        }
        // A vertex lying on the segment splits it in two there.
        if (depth < vertices.Count)
        {
            int onSegment = -1;
            double nearest = double.MaxValue;
            double dx = vertices[b].X - vertices[a].X, dy = vertices[b].Y - vertices[a].Y;
            double lengthSquared = dx * dx + dy * dy;
            foreach (int v in vertexAt.Values)
            {
                if (v == a || v == b || Orient(a, b, v) != 0d)
                {
                    continue;
                }
                double along = ((vertices[v].X - vertices[a].X) * dx + (vertices[v].Y - vertices[a].Y) * dy) / lengthSquared;
                if (along > 0d && along < 1d && along < nearest)
                {
                    nearest = along;
                    onSegment = v;
                }
            }
            if (onSegment >= 0)
            {
                InsertSegment(a, onSegment, depth + 1);
                InsertSegment(onSegment, b, depth + 1);
                return;
            }
        }
        Queue<(int, int)> crossing = new Queue<(int, int)>();
        foreach ((int u, int w) in edgeOwner.Keys.ToList())
        {
            if (u < w && u != a && u != b && w != a && w != b && Crosses(a, b, u, w))
            {
                crossing.Enqueue((u, w));
            }
        }
        List<(int, int)> created = new List<(int, int)>();
        int budget = 100 * (crossing.Count + 1) * (crossing.Count + 1);
        while (crossing.Count > 0 && budget-- > 0)
        {
            (int u, int w) = crossing.Dequeue();
            (int, int)? flipped = Flip(u, w);
            if (flipped == null)
            {
                crossing.Enqueue((u, w));
                continue;
            }
            (int p, int q) = flipped.Value;
            if (p != a && p != b && q != a && q != b && Crosses(a, b, p, q))
            {
                crossing.Enqueue((p, q));
            }
            else
            {
                created.Add((p, q));
            }
        }
        if (edgeOwner.ContainsKey((a, b)) || edgeOwner.ContainsKey((b, a)))
        {
            segments.Add(Key(a, b));
        }
        // The new edges other than the segment are made Delaunay again where a flip can.
        for (int pass = 0; pass < created.Count + 1; pass++)
        {
            bool changed = false;
            foreach ((int p, int q) in created.ToList())
            {
                if (segments.Contains(Key(p, q)) || !edgeOwner.TryGetValue((p, q), out int t1) || !edgeOwner.TryGetValue((q, p), out int t2))
                {
                    continue;
                }
                int r = Opposite(triangles[t1], p, q);
                int s = Opposite(triangles[t2], p, q);
                int[] tri = triangles[t1];
                if (Predicates.InCircle(vertices[tri[0]], vertices[tri[1]], vertices[tri[2]], vertices[s]) > 0d)
                {
                    (int, int)? flipped = Flip(p, q);
                    if (flipped != null)
                    {
                        created.Remove((p, q));
                        created.Add(flipped.Value);
                        changed = true;
                    }
                }
            }
            if (!changed)
            {
                break;
            }
        }
    }

    private int FindTriangle(double x, double y)
    {
        for (int t = 0; t < triangles.Count; t++)
        {
            int[] tri = triangles[t];
            ScaledPoint a = vertices[tri[0]], b = vertices[tri[1]], c = vertices[tri[2]];
            double d1 = (b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X);
            double d2 = (c.X - b.X) * (y - b.Y) - (c.Y - b.Y) * (x - b.X);
            double d3 = (a.X - c.X) * (y - c.Y) - (a.Y - c.Y) * (x - c.X);
            if (d1 >= 0d && d2 >= 0d && d3 >= 0d)
            {
                return t;
            }
        }
        return -1;
    }
}
