/*
 * Builds adjacency tables for a mesh whose polygons are cyclic lists of vertex indices. The
 * constructor walks each polygon's consecutive vertex pairs, including the closing pair, and keeps
 * each undirected edge once in first-seen order. GetGeometry then derives index sets for polygons
 * per edge, edges per polygon, polygons per vertex and edges per vertex. All tables are built once
 * in the constructor and exposed through getters.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class MeshTopology
{
    private readonly ReadOnlyPointList _vertices;

    private readonly IReadOnlyList<FacePath> _polygons;

    private readonly IReadOnlyList<Edge2> _edges;

    private readonly IReadOnlyList<EdgePolygons> _edgePolygons;

    private readonly IReadOnlyList<PolygonEdges> _polygonEdges;

    private readonly IReadOnlyList<VertexEdges> _vertexEdges;

    private readonly IReadOnlyList<VertexPolygons> _vertexPolygons;

    public MeshTopology(ReadOnlyPointList vertices, IEnumerable<FacePath> polygons)
    {
        _vertices = vertices;
        _polygons = polygons.ToList();
        var links = new List<Edge2>();
        // Maps each edge's smaller endpoint to the larger endpoints already recorded, so edges are
        // deduplicated regardless of direction.
        var countedIntersections = new Dictionary<int, List<int>>();
        foreach (var roadSurface in GetPolygons())
        {
            for (var i = 0; i < roadSurface.Count; i++)
            {
                // The modulo closes the loop: polygon [4,7,9] yields edges 4-7, 7-9 and 9-4, and a
                // one-vertex polygon yields an edge from that vertex to itself.
                var next = (i + 1) % roadSurface.Count;
                var link = new Edge2(roadSurface[i], roadSurface[next]);
                // An adjacent polygon's edge 7-4 matches the recorded 4-7 and is skipped, so an
                // edge keeps the direction of its first occurrence.
                if (AddIfCountedFirstTime(countedIntersections, link))
                {
                    links.Add(link);
                }
            }
        }
        // Must be assigned before GetGeometry, which reads GetEdges.
        _edges = links;
        (_edgePolygons, _polygonEdges, _vertexPolygons, _vertexEdges) = GetGeometry();
    }

    public ReadOnlyPointList GetVertices()
    {
        return _vertices;
    }

    public IReadOnlyList<FacePath> GetPolygons()
    {
        return _polygons;
    }

    public IReadOnlyList<Edge2> GetEdges()
    {
        return _edges;
    }

    public IReadOnlyList<EdgePolygons> GetEdgePolygons()
    {
        return _edgePolygons;
    }

    public IReadOnlyList<PolygonEdges> GetPolygonEdges()
    {
        return _polygonEdges;
    }

    public IReadOnlyList<VertexEdges> GetVertexEdges()
    {
        return _vertexEdges;
    }

    public IReadOnlyList<VertexPolygons> GetVertexPolygons()
    {
        return _vertexPolygons;
    }

    /// <summary>
    /// Orders the endpoints as (small, large), records the pair and returns true only the first
    /// time it is seen; for 9-4 it checks key 4 for value 9.
    /// </summary>
    private static bool AddIfCountedFirstTime(Dictionary<int, List<int>> countedIntersections, Edge2 link)
    {
        int small;
        int large;
        if (link.First < link.Second)
        {
            small = link.First;
            large = link.Second;
        }
        else
        {
            small = link.Second;
            large = link.First;
        }
        if (!countedIntersections.ContainsKey(small))
        {
            countedIntersections.Add(small, new List<int>());
            countedIntersections[small].Add(large);
            return true;
        }
        if (countedIntersections[small].Contains(large))
        {
            return false;
        }
        countedIntersections[small].Add(large);
        return true;
    }

    private (List<EdgePolygons>, List<PolygonEdges>, List<VertexPolygons>, List<VertexEdges>) GetGeometry()
    {
        // Per polygon: its edge indices. The next list, per edge, holds its polygon indices.
        var intersectionToLinks = new List<HashSet<int>>();
        for (var i = 0; i < GetPolygons().Count; i++)
        {
            intersectionToLinks.Add(new HashSet<int>());
        }
        var areaToLinks = new List<HashSet<int>>();
        for (var i = 0; i < GetEdges().Count; i++)
        {
            areaToLinks.Add(new HashSet<int>());
        }
        var linkToIntersections = new List<HashSet<int>>();
        var areaToIntersections = new List<HashSet<int>>();
        // Both per-vertex lists need every endpoint and polygon entry to be below the vertex
        // count.
        for (var i = 0; i < GetVertices().Count; i++)
        {
            linkToIntersections.Add(new HashSet<int>());
            areaToIntersections.Add(new HashSet<int>());
        }
        for (var i = 0; i < GetEdges().Count; i++)
        {
            linkToIntersections[GetEdges()[i].First].Add(i);
            linkToIntersections[GetEdges()[i].Second].Add(i);
        }
        for (var i = 0; i < GetPolygons().Count; i++)
        {
            var intersections = GetPolygons()[i];
            // An edge at this vertex counts as the polygon's only if both endpoints lie in the
            // polygon, which also picks up edges from other polygons that join two non-adjacent
            // vertices of this one. The hash sets absorb each edge being reached from both
            // endpoints.
            var setIntersections = new HashSet<int>(intersections);
            for (var j = 0; j < intersections.Count; j++)
            {
                var number = intersections[j];
                areaToIntersections[number].Add(i);
                foreach (var relatedLink in linkToIntersections[number])
                {
                    var link = GetEdges()[relatedLink];

                    if (!setIntersections.Contains(link.First) || !setIntersections.Contains(link.Second))
                    {
                        continue;
                    }

                    areaToLinks[relatedLink].Add(i);
                    intersectionToLinks[i].Add(relatedLink);
                }
            }
        }
        // The tuple order matches the fields in the constructor's deconstruction.
        return (areaToLinks.Select(a => new EdgePolygons(a)).ToList(), intersectionToLinks.Select(a => new PolygonEdges(a)).ToList(), areaToIntersections.Select(a => new VertexPolygons(a)).ToList(), linkToIntersections.Select(a => new VertexEdges(a)).ToList());
    }
}
