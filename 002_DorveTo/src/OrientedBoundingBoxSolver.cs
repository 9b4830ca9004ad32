/*
 * Finds the smallest-area rotated rectangle around a point set. The points are reduced by
 * HullSampler.SimplifyNearHull, and each hull edge in turn is rotated onto the x-axis so the
 * hull's axis-aligned bounds can be measured there. The smallest bounds are rotated back to give
 * the center, size and angle.
 */
using System.Linq;
using System;
using System.Collections.Generic;

internal sealed class OrientedBoundingBoxSolver {
	public static RotatedRectangle ComputeMinimumAreaBox(IEnumerable<Point2D> points) {
		ReadOnlyPointList hull = HullSampler.SimplifyNearHull(points.ToList());
		// A null hull gives a null result, not an empty box.
		if (hull == null) {
			return null;
		}
		Rectangle2 best = null;
		Angle bestAngle = Angle.FromDegrees(0d);
		for (int k = 0; k < hull.Count; k++) {
			int nextIndex = k + 1;
			Point2D current = hull[k];
			// The modulo pairs the last vertex with the first, so the closing edge is tried too.
			Point2D next = hull[nextIndex % hull.Count];
			var edge = new PointPair2(current, next);
			double maxY = double.MinValue;
			double minY = double.MaxValue;
			double minX = double.MaxValue;
			double maxX = double.MinValue;
			Angle angle = GetEdgeAngle(edge);
			foreach (Point2D point in hull) {
				Point2D rotated = Rotate(point, angle);
				maxY = Math.Max(maxY, rotated.Y);
				minY = Math.Min(minY, rotated.Y);
				minX = Math.Min(minX, rotated.X);
				maxX = Math.Max(maxX, rotated.X);
			}
			var box = new Rectangle2(minX, minY, maxX, maxY);
			// Strict comparison keeps the earliest edge when areas tie.
			if (best == null || best.GetArea() > box.GetArea()) {
				best = box;
				bestAngle = angle;
			}
		}
		Point2D center = GeometryExtensions5.ToShape(new ReadOnlyPointList(GeometryExtensions.Corners(best).Select(corner => Rotate(corner, -bestAngle)).ToList())).GetCenter();
		var size = new Vector2D(best.GetWidth(), best.GetHeight());
		return new RotatedRectangle(center, size, -bestAngle);
	}
	private static Angle GetEdgeAngle(PointPair2 edge) {
		Vector2D delta = edge.Start - edge.End;
		// The negated slope angle turns the edge flat: edge (0,0)-(1,1) gives -45°, and Rotate
		// then maps (1,1) to (1.414, 0).
		return Angle.FromRadians(-Math.Atan(delta.GetScaleY() / delta.GetScaleX()));
	}
	private static Point2D Rotate(Point2D point, Angle angle) {
		double x = point.X * Math.Cos(angle.Ordinate) - point.Y * Math.Sin(angle.Ordinate);
		double y = point.X * Math.Sin(angle.Ordinate) + point.Y * Math.Cos(angle.Ordinate);
		return new Point2D(x, y);
	}
}
