/*
 * Builds a Surface2 from the entities inside the polygon formed by items. The data provider's
 * candidates are sorted by type. Point-like entities add points that fall inside the boundary.
 * Line-like entities add their inside vertices plus segments between consecutive inside vertices.
 * The stroke provider passed as excludedStroke is skipped by reference, and the collected points
 * and segments go with the items to ContourBuilder.BuildShape.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SurfaceBuilder : IRendererFactory
{
    private readonly IDataProvider _dataProvider;

    public SurfaceBuilder(IDataProvider dataProvider)
    {
        _dataProvider = dataProvider;
    }

    Surface2 IRendererFactory.CreateRenderer(ItemSequence items, IStrokeStyleProvider excludedStroke)
    {
        var boundary = GeometryExtensions5.ToPolygon(items);
        // Candidates come from a query on the boundary, yet every point is still tested with
        // isInside before use.
        var candidates = _dataProvider.GetEntitiesIn(boundary);
        Func<Point2D, bool> isInside = point => GeometryExtensions5.ContainsPointWithTolerance(boundary, point);
        var points = new List<Vector32>();
        var segments = new List<LineSegment>();

        // The type tests run in order and only the first match applies, so an entity implementing
        // several of these types is handled by the earliest branch.
        foreach (var candidate in candidates)
        {
            if (candidate is PointElement pointElement)
            {
                if (isInside(GeometryHelper.ToPoint2D(pointElement.GetLocation())))
                {
                    points.Add(pointElement.GetLocation());
                }
            }
            else if (candidate is IStyledItem styledItem)
            {
                AddInsidePoints(GeometryExtensions4.ToVertexList(styledItem.GetStyle()), isInside, points, segments);
            }
            else if (candidate is IStrokeStyleProvider strokeStyleProvider)
            {
                if (!ReferenceEquals(strokeStyleProvider, excludedStroke))
                {
                    var ring = strokeStyleProvider.GetStrokeStyle().ToList();
                    // Repeating the first vertex closes the ring, so the edge back to the start
                    // can become a segment.
                    ring.Add(ring[0]);
                    AddInsidePoints(ring.ToList(), isInside, points, segments);
                }
            }
            else if (candidate is IMarkerStyle markerStyle)
            {
                var tin = markerStyle.Tin;

                foreach (Edge2 edge in tin.GetArcs())
                {
                    // Each arc is passed as a two-vertex list, giving one segment when both ends
                    // are inside. Vertices shared by several arcs are added once per arc.
                    AddInsidePoints(new[] { tin.GetPoints()[edge.StartIndex], tin.GetPoints()[edge.EndIndex] },
                        isInside, points, segments);
                }
            }
            else if (candidate is IPointSymbol pointSymbol)
            {
                foreach (var vertex in pointSymbol.GetLayers())
                {
                    if (isInside(GeometryHelper.ToPoint2D(vertex)))
                    {
                        points.Add(vertex);
                    }
                }
            }
        }

        // The null is cast to pick the BuildShape overload taking a list of ItemSequence.
        return ContourBuilder.BuildShape(points, segments, items, (IReadOnlyList<ItemSequence>)null);
    }

    /// <summary>
    /// Only runs of inside vertices produce segments. For inside, inside, outside, inside, it adds
    /// three points and one segment (first to second). Edges crossing the boundary are dropped.
    /// </summary>
    private static void AddInsidePoints(IReadOnlyList<Vector32> vertices, Func<Point2D, bool> isInside,
        IList<Vector32> points, IList<LineSegment> segments)
    {
        var previousInside = false;

        for (var index = 0; index < vertices.Count; index++)
        {
            if (isInside(GeometryHelper.ToPoint2D(vertices[index])))
            {
                points.Add(vertices[index]);

                if (previousInside)
                {
                    // If LineSegment rejects the pair with ArgumentException, only the segment is
                    // skipped. The vertex already added stays in points.
                    try
                    {
                        segments.Add(new LineSegment(vertices[index - 1], vertices[index]));
                    }
                    catch (ArgumentException)
                    {
                    }
                }

                previousInside = true;
            }
            else
            {
                previousInside = false;
            }
        }
    }
}
