/*
 * Snap tests for picking along a ray. Each test returns a TimedSample with the snapped point, its
 * distance from the ray origin and an Edge, Face or Vertex colour scheme, or null on a miss.
 * Segment, line and point tests reject candidates at the origin, within float.Epsilon of it, or
 * angled from ray.Bounds beyond 0.1. The allowed gap is computed by the caller's toleranceAt from
 * distance and base tolerance. The segment test tries its endpoints first, with triple tolerance.
 * GetCellIndices and IsInsideBounds map the same geometry to grid cells and envelope tests.
 */
using System;
using System.Collections.Generic;

internal static class PointSnapper
{
    public static TimedSample? FindSnapTarget(LineSegment segment, Measurement2 ray, float tolerance,
        Func<double, double, double> toleranceAt)
    {
        var closestPoints = RayGeometryExtensions.ClosestPointsToRay(ray, segment);
        var onRay = closestPoints.Item1;
        var onSegment = closestPoints.Item2;

        // A closest point lying exactly on the origin gives no snap.
        if (onRay == ray.Origin)
        {
            return null;
        }

        var offset = GeometryHelper.GetVector(ray.Origin, onRay);
        var distance = offset.Length;

        if (distance <= float.Epsilon || VectorExtensions2.AngularDistance(offset, ray.Bounds).Ordinate > 0.1)
        {
            return null;
        }

        var gap = (onSegment - onRay).Length;
        // The caller decides how the tolerance scales. For example, toleranceAt = (d, t) => d * t
        // with t = 0.01 allows a gap of 0.05 at distance 5.
        var limit = toleranceAt(distance, tolerance);

        if (gap <= limit)
        {
            // Endpoints get three times the tolerance, so they win over the interior point near
            // the ends. The start is tried before the end.
            var endpointTolerance = tolerance * 3f;

            var startTarget = FindSnapTarget(segment.start, ray, endpointTolerance, toleranceAt);

            if (startTarget.HasValue)
            {
                return startTarget;
            }

            var endTarget = FindSnapTarget(segment.end, ray, endpointTolerance, toleranceAt);

            if (endTarget.HasValue)
            {
                return endTarget;
            }

            // The point returned is the one on the segment, while the distance is measured to its
            // partner on the ray.
            return new TimedSample(onSegment, distance, ColorScheme.Edge);
        }

        return null;
    }

    public static TimedSample? FindSnapTarget(Measurement2 line, bool bounded, Measurement2 ray, float tolerance,
        Func<double, double, double> toleranceAt)
    {
        // The bounded flag goes straight to ClosestPointsBetweenLines.
        var closestPoints = RayGeometryExtensions.ClosestPointsBetweenLines(ray, line, bounded);
        var onRay = closestPoints.Item1;
        var onLine = closestPoints.Item2;

        if (onRay == ray.Origin)
        {
            return null;
        }

        var offset = GeometryHelper.GetVector(ray.Origin, onRay);
        var distance = offset.Length;

        if (distance <= float.Epsilon || VectorExtensions2.AngularDistance(offset, ray.Bounds).Ordinate > 0.1)
        {
            return null;
        }

        var gap = (onLine - onRay).Length;
        var limit = toleranceAt(distance, tolerance);

        if (gap > limit)
        {
            return null;
        }

        return new TimedSample(onLine, distance, ColorScheme.Edge);
    }

    public static TimedSample? FindNearestSnap(Triangle triangle, Measurement2 ray)
    {
        // Unlike the other tests there is no tolerance or angle check: any intersection is a face
        // snap at its distance from the origin.
        var hit = RayGeometryExtensions.IntersectTriangle(ray, triangle);

        if (!hit.HasValue)
        {
            return null;
        }

        var distance = GeometryHelper.Distance(ray.Origin, hit.Value);
        return new TimedSample(hit.Value, distance, ColorScheme.Face);
    }

    public static TimedSample? FindSnapTarget(Vector32 point, Measurement2 ray, float tolerance,
        Func<double, double, double> toleranceAt)
    {
        // The gap is the distance from the point to its projection on the ray's line. The origin
        // test here relies on the distance check alone.
        var projected = RayGeometryExtensions.ProjectOntoLine(ray, point);
        var gap = GeometryHelper.Distance(projected, point);
        var offset = GeometryHelper.GetVector(ray.Origin, projected);
        var distance = offset.Length;

        if (distance <= float.Epsilon || VectorExtensions2.AngularDistance(offset, ray.Bounds).Ordinate > 0.1)
        {
            return null;
        }

        var limit = toleranceAt(distance, tolerance);

        if (gap <= limit)
        {
            // The snap keeps the original vertex, not its projection.
            return new TimedSample(point, distance, ColorScheme.Vertex);
        }

        return null;
    }

    public static IReadOnlyList<RenderRect> GetCellIndices(Vector32 point, double cellSize)
    {
        // Floor puts negative coordinates in the lower cell. With cellSize 2, the point (3.5,
        // -0.5, 4) maps to (1, -1, 2).
        var scale = 1d / cellSize;
        var x = (int)Math.Floor(point.X * scale);
        var y = (int)Math.Floor(point.Y * scale);
        var z = (int)Math.Floor(point.Z * scale);
        var cell = new RenderRect(x, y, z, 0);
        return new List<RenderRect> { cell };
    }

    public static IReadOnlyList<RenderRect> GetCellIndices(LineSegment segment, double cellSize)
    {
        // Segments and triangles may span several cells, so both go through
        // TileGrid.ToOctreeCells.
        return TileGrid.ToOctreeCells(GeometryExtensions4.ToSegmentGeometry(segment), cellSize);
    }

    public static IReadOnlyList<RenderRect> GetCellIndices(Triangle triangle, double cellSize)
    {
        return TileGrid.ToOctreeCells(TriangleGeometry.ToVertexRing(triangle), cellSize);
    }

    public static bool IsInsideBounds(Vector32 point, Envelope bounds)
    {
        return GeometryExtensions.ContainsPoint(bounds, point);
    }

    public static bool IsInsideBounds(LineSegment segment, Envelope bounds)
    {
        return GeometryExtensions.IntersectsSegment(bounds, segment);
    }
}
