/*
 * Wraps an IndexedMesh as a Surface2, deriving its edge, contour, hole and related lists once at
 * creation with MeshExtensions.BuildAdjacency from the triangles and vertex count. The interface
 * getters then return the mesh data and these stored lists without further work.
 */
using System;
using System.Collections.Generic;

internal sealed class TriangulationMesh : Surface2
{
    private readonly IndexedMesh _mesh;
    private readonly List<Edge2> _edges;
    private readonly List<Contour3> _contours;
    private readonly List<Hole> _holes;
    private readonly List<ContourRecord> _contourRecords;
    private readonly List<IndexCollector> _indexCollectors;

    /// <summary>
    /// Private, so every instance comes from Create and holds the lists BuildAdjacency returned.
    /// </summary>
    private TriangulationMesh(IndexedMesh mesh, List<Edge2> edges, List<Contour3> contours, List<Hole> holes, List<ContourRecord> contourRecords, List<IndexCollector> indexCollectors)
    {
        this._mesh = mesh;
        this._edges = edges;
        this._contours = contours;
        this._holes = holes;
        this._contourRecords = contourRecords;
        this._indexCollectors = indexCollectors;
    }

    IReadOnlyList<Vector32> Surface2.GetPoints()
    {
        return this._mesh.Vertices;
    }

    /// <summary>
    /// Interface members map onto stored data as follows: GetLines gives the triangles, GetArcs the
    /// edges, GetTexts the contours, GetSurfaces the holes and GetTins the index collectors.
    /// </summary>
    IReadOnlyList<LineRecord> Surface2.GetLines()
    {
        return this._mesh.Triangles;
    }

    IReadOnlyList<Edge2> Surface2.GetArcs()
    {
        // Returns the stored list itself, so callers share it with this instance.
        return this._edges;
    }

    IReadOnlyList<Contour3> Surface2.GetTexts()
    {
        return this._contours;
    }

    IReadOnlyList<Hole> Surface2.GetSurfaces()
    {
        return this._holes;
    }

    IReadOnlyList<ContourRecord> Surface2.GetContours()
    {
        return this._contourRecords;
    }

    IReadOnlyList<IndexCollector> Surface2.GetTins()
    {
        return this._indexCollectors;
    }

    // Methods

    public static TriangulationMesh Create(IndexedMesh mesh)
    {
        // Any exception thrown here, a null mesh included, is passed to ExceptionRelay.Relay and
        // becomes a null result, so callers must check for null.
        try
        {
            var (edges, contours, holes, contourRecords, indexCollectors) =
                MeshExtensions.BuildAdjacency(mesh.Triangles, mesh.Vertices.Count);

            return new TriangulationMesh(mesh, edges, contours, holes, contourRecords, indexCollectors);
        }
        catch (Exception ex)
        {
            ExceptionRelay.Relay(ex);
            return null;
        }
    }
}
