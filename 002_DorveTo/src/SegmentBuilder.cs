/*
 * Builds one ray at each vertex of a polygon, after rounding its coordinates to four decimals.
 * Each ray starts at the vertex and points midway between the two edges that meet there. It is
 * scaled by the larger bounding dimension and stored with the indices of those two edges.
 */
using System.Collections.Generic;
using System.Linq;

internal static class SegmentBuilder
{
	public static List<GridSpec> BuildSegments(ReadOnlyPointList points)
	{
		ReadOnlyPointList original = points;
		points = GeometryExtensions5.BuildPolygon(from p in original
			select RoundPoint(p));
		List<GridSpec> specs = new List<GridSpec>();
		Rectangle2 bounds = GeometryExtensions5.ToShape(points);
		// Scaling by the larger of the width and height lets each ray reach across the polygon's
		// bounds.
		double size = System.Math.Max(bounds.GetWidth(), bounds.GetHeight());
		IReadOnlyList<PointPair2> edges = GeometryExtensions5.GetEdges(points);
		// Starting at the last edge pairs the closing edge with edge 0. For example, with 4 edges
		// the pairs are (3,0), (0,1), (1,2) and (2,3).
		int previous = edges.Count - 1;
		for (int index = 0; index < edges.Count; index++)
		{
			PointPair2 previousEdge = edges[previous];
			PointPair2 edge = edges[index];
			// Reversing the incoming edge makes both bearings point away from the shared vertex,
			// so their midpoint lies within the angle between them.
			PointPair2 reversed = GeometryExtensions3.Reversed(previousEdge);
			UnitVector2 reversedBearing = reversed.Bearing();
			UnitVector2 bearing = edge.Bearing();
			UnitVector2 bisector = VectorMath.Midpoint(reversedBearing, bearing);
			Point2D start = edge.Start;
			Point2D end = start + VectorMath.Scale(bisector, size);
			PointPair2 segment = new PointPair2(start, end);
			specs.Add(new GridSpec(previous, index, segment));
			previous = index;
		}
		return specs;
	}

	private static Point2D RoundPoint(Point2D point)
	{
		return new Point2D(System.Math.Round(point.X, 4), System.Math.Round(point.Y, 4));
	}
}
