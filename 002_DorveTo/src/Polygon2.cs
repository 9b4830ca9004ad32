/*
 * Holds a closed 2D polygon as a vertex list with no repeated closing vertex, turns it into edge
 * features, and finds a point that lies inside it. The constructor normalises the vertex list
 * first, and GetEdges and GetRepresentativePoint then read that list. The representative point is
 * either the plain vertex average or the result of a search. That search probes outward from each
 * vertex and checks each candidate with an even-odd point-in-polygon test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Polygon2
{
    /// <summary>
    /// Passed unchanged to every Edge that GetEdges builds.
    /// </summary>
    private int _max_curvature_angle;
    /// <summary>
    /// When true, GetRepresentativePoint returns the vertex average instead of searching for an
    /// interior point.
    /// </summary>
    private bool _is_curvature_in_constant_z_plane;
    private List<ScaledPoint> _polyline;

    public Polygon2(IEnumerable<ScaledPoint> vertices, int maxCurvatureAngle = 0, bool isCurvatureInConstantZPlane = false)
    {
        InitializePolyline2d(vertices);
        _max_curvature_angle = maxCurvatureAngle;
        _is_curvature_in_constant_z_plane = isCurvatureInConstantZPlane;
    }

    public List<ScaledPoint> GetVertices()
    {
        return _polyline;
    }

    public void SetVertices(List<ScaledPoint> polyline2d) { _polyline = polyline2d; }

    /// <summary>
    /// Builds n edges for n vertices: one per consecutive pair, plus a closing edge from the last
    /// vertex back to the first. This closes the outline even though the stored list has no
    /// repeated end vertex.
    /// </summary>
    public List<IFeatureSource> GetEdges()
    {
        var tin = new List<IFeatureSource>();
        var vertices = GetVertices();
        for (int i = 0; i < vertices.Count - 1; ++i)
        {
            tin.Add(new Edge(vertices[i], vertices[i + 1], _max_curvature_angle));
        }

        tin.Add(new Edge(vertices.Last(), vertices.First(), _max_curvature_angle));

        return tin;
    }

    #region PointInPolygon
    public Point2D4 GetRepresentativePoint(int maxIterations, double tolerance)
    {
        if (_is_curvature_in_constant_z_plane)
        {
            // Averages vertex coordinates rather than computing an area centroid. For
            // (0,0),(2,0),(2,2),(0,2) this gives (1,1), but the result is not tested for lying
            // inside the polygon.
            var centerOfGravity = new Point2D4(0.0, 0.0);
            var polyline = GetVertices();
            var polySize = polyline.Count;
            for (int currentVertexId = 0; currentVertexId < polySize; ++currentVertexId)
            {
                centerOfGravity.X += polyline[currentVertexId].X;
                centerOfGravity.Y += polyline[currentVertexId].Y;
            }
            centerOfGravity.X /= polySize;
            centerOfGravity.Y /= polySize;
            return centerOfGravity;
        }

        return _findDedicatedCenterPoint(GetVertices(), maxIterations, tolerance);
    }

    /// <summary>
    /// Copies the input, then drops the last vertex when it equals the first, so a ring A,B,C,A is
    /// stored as A,B,C. An empty input fails on the index 0 access.
    /// </summary>
    private void InitializePolyline2d(IEnumerable<ScaledPoint> vertices)
    {
        SetVertices(new List<ScaledPoint>(vertices));
        var lastIndex = GetVertices().Count - 1;
        if ((Point2D4)GetVertices()[0] == (Point2D4)GetVertices()[lastIndex])
        {
            GetVertices().RemoveAt(lastIndex);
        }
    }

    /// <summary>
    /// Walks each vertex triple (previous, vertex, next) and picks a probe direction from it. It
    /// then tries points at the middle vertex plus and minus that direction, halving the step up to
    /// maxIterations times. The first candidate inside both the bounding box and the polygon is
    /// returned. Needs at least two vertices.
    /// </summary>
    static Point2D4 _findDedicatedCenterPoint(List<ScaledPoint> polygon, int maxIterations, double tolerance)
    {
        var predicates = new Bounds();
        predicates.Include(polygon.Cast<Point2D4>());

        var polySize = polygon.Count;
        var centerPoint = new Point2D4();
        var predicates2 = new ProviderFactory2();

        Point2D4 currentPoint = polygon[0];
        Point2D4 nextPoint = polygon[1];
        for (int i = 0; i < polySize; ++i)
        {
            Point2D4 afterNextPoint = polygon[(i + 2) % polySize];
            var cX = nextPoint.X;
            var cY = nextPoint.Y;
            var angleDeviation = predicates2.ComputerOrientation2d(currentPoint, nextPoint, afterNextPoint);

            double dX, dY;

            // For a nearly collinear triple, probes perpendicular to the chord. For
            // (0,0),(1,0),(2,0) this gives d = (0,-1), so the candidates are (1,-1), (1,1),
            // (1,-0.5), (1,0.5) and so on.
            if (Math.Abs(angleDeviation) < tolerance)
            {
                dX = (afterNextPoint.Y - currentPoint.Y) / 2.0;
                dY = (currentPoint.X - afterNextPoint.X) / 2.0;
            }
            else
            {
                // Otherwise probes toward the neighbours' midpoint. For (0,0),(1,1),(2,0) this
                // gives d = (0,-1), so the first candidate is (1,0).
                dX = ((currentPoint.X + afterNextPoint.X) / 2.0 - cX);
                dY = ((currentPoint.Y + afterNextPoint.Y) / 2.0 - cY);
            }

            currentPoint = nextPoint;
            nextPoint = afterNextPoint;
            var centerPos = 1.0;
            for (int j = 0; j < maxIterations; ++j)
            {
                centerPoint.X = cX + dX * centerPos;
                centerPoint.Y = cY + dY * centerPos;
                // The cheap bounding-box check runs first, so the full crossing test only runs for
                // candidates inside the box.
                if (predicates.ContainsPoint(centerPoint) && IsPointInPolygon(centerPoint, polygon))
                    return centerPoint;

                centerPoint.X = cX - dX * centerPos;
                centerPoint.Y = cY - dY * centerPos;
                if (predicates.ContainsPoint(centerPoint) && IsPointInPolygon(centerPoint, polygon))
                    return centerPoint;

                centerPos /= 2.0;
            }
        }
        // Reached only when no probe around any vertex landed inside the polygon.
        throw new Exception();
    }

    /// <summary>
    /// Even-odd test: counts edge crossings of a horizontal ray running left from the point and
    /// reports inside on an odd count.
    /// </summary>
    private static bool IsPointInPolygon(Point2D4 point, List<ScaledPoint> polygon)
    {
        var isInside = false;
        var x = point.X;
        var y = point.Y;
        var numPoints = polygon.Count;
        var j = numPoints - 1;

        for (var i = 0; i < numPoints; i++)
        {
            // The half-open straddle test counts a vertex on the ray once and skips horizontal
            // edges, so the division below never has a zero denominator.
            if ((polygon[i].Y < y && polygon[j].Y >= y) || (polygon[j].Y < y && polygon[i].Y >= y))
            {
                // Edges with both endpoints to the right of the point cannot cross the leftward
                // ray and are skipped.
                if (polygon[i].X <= x || polygon[j].X <= x)
                {
                    isInside ^= (polygon[i].X + ((y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y)) * (polygon[j].X - polygon[i].X)) < x;
                }
            }
            j = i;
        }

        return isInside;
    }
    #endregion
}
