/*
 * Pairs a ListPair with the five collections that MeshExtensions.BuildAdjacency derives from its
 * lines and point count, and serves all of them read-only through IProjectCollections. Points and
 * lines are read from the source on each call, while the derived lists stay fixed from creation.
 */
using System;
using System.Collections.Generic;

internal sealed class ProjectSnapshot : IProjectCollections
{
    private readonly ListPair source;

    private readonly List<Edge2> edges;

    private readonly List<Contour3> contours;

    private readonly List<Hole> holes;

    private readonly List<ContourRecord> contourRecords;

    private readonly List<IndexCollector> indexCollectors;

    private ProjectSnapshot(
        ListPair originalSeries,
        List<Edge2> dataFrontTraverseItems,
        List<Contour3> dataBackTraverseItems,
        List<Hole> dataTiltItems,
        List<ContourRecord> dataInterstationDistanceItems,
        List<IndexCollector> receivingHeightItems)
    {
        // The parameter names differ from the fields, and the assignment follows position: Create
        // passes Item1 to Item5 of the adjacency result in this order.
        this.source = originalSeries;
        this.edges = dataFrontTraverseItems;
        this.contours = dataBackTraverseItems;
        this.holes = dataTiltItems;
        this.contourRecords = dataInterstationDistanceItems;
        this.indexCollectors = receivingHeightItems;
    }

    IReadOnlyList<Point2D> IProjectCollections.GetPoints() => this.source.GetPoints();

    IReadOnlyList<LineRecord> IProjectCollections.GetLines() => this.source.GetLines();

    IReadOnlyList<Edge2> IProjectCollections.GetPolygons() => this.edges;

    IReadOnlyList<Contour3> IProjectCollections.GetSurfaces() => this.contours;

    IReadOnlyList<Hole> IProjectCollections.GetSections() => this.holes;

    IReadOnlyList<ContourRecord> IProjectCollections.GetTexts() => this.contourRecords;

    IReadOnlyList<IndexCollector> IProjectCollections.GetSymbols() => this.indexCollectors;

    public static ProjectSnapshot Create(ListPair series)
    {
        try
        {
            // The point count is passed alongside the lines, so line endpoints are expected to
            // index into the point list.
            var result = MeshExtensions.BuildAdjacency(series.GetLines(), series.GetPoints().Count);
            return new(
                series,
                result.Item1,
                result.Item2,
                result.Item3,
                result.Item4,
                result.Item5);
        }
        catch (Exception ex)
        {
            // Any failure while building is passed to ExceptionRelay.Relay and Create returns
            // null, so callers must check the result for null.
            ExceptionRelay.Relay(ex);
            return null;
        }
    }
}
