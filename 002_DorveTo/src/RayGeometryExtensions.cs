/*
 * Closest-point, projection and intersection helpers for rays, lines, planes and triangles. The
 * closest-point methods solve the standard two-line system and then clamp to a segment's ends or a
 * ray's origin. Parallel inputs are checked first because that system's denominator becomes zero
 * for them.
 */
using System;

internal static class RayGeometryExtensions {
	public static Tuple<Vector32, Vector32> ClosestPointsToRay(this Measurement2 ray, LineSegment segment) {
		if (IsParallelToRay(ray, segment)) {
			// With parallel directions there is no single closest pair, so the ray origin and its
			// projection onto the segment are used.
			return Tuple.Create(ray.Origin, GeometryExtensions3.ProjectPoint3D(segment, ray.Origin, false));
		}
		Vector32 rayOrigin = ray.Origin;
		Direction3D rayDirection = ray.Bounds;
		Vector32 segmentStart = segment.start;
		Direction3D segmentDirection = segment.ComputeBearing();
		Vector33 offset = rayOrigin - segmentStart;
		double dd = VectorExtensions2.Dot(rayDirection, rayDirection);
		double df = VectorExtensions2.Dot(rayDirection, segmentDirection);
		double ff = VectorExtensions2.Dot(segmentDirection, segmentDirection);
		double dw = VectorExtensions2.Dot(rayDirection, offset);
		double fw = VectorExtensions2.Dot(segmentDirection, offset);
		// With lines origin + s·d and start + t·f and w their offset, s and t solve the 2x2 normal
		// equations. For example, ray (0,0,1)+s(1,0,0) and segment (0,-2,0)+t(0,1,0) give s=0,
		// t=2, so the points are (0,0,1) and (0,0,0).
		double rayParam = (df * fw - ff * dw) / (dd * ff - df * df);
		double segmentParam = (dd * fw - df * dw) / (dd * ff - df * df);
		Vector32 onSegment;
		Vector32 onRay;
		// A negative segment parameter falls before the start, so the start is used and the ray
		// point is re-projected to match it.
		if (segmentParam < 0) {
			onSegment = segment.start;
			onRay = ProjectOntoLine(ray, segment.start);
		} else {
			onRay = rayOrigin + VectorExtensions2.Scale(rayDirection, rayParam);
			onSegment = segmentStart + VectorExtensions2.Scale(segmentDirection, segmentParam);
			// A point past the segment's length is clamped to the end in the same way.
			if (GeometryHelper.PlanDistance(onSegment, segment.start) > segment.ComputeDistance()) {
				onSegment = segment.end;
				onRay = ProjectOntoLine(ray, segment.end);
			}
		}
		return Tuple.Create(onRay, onSegment);
	}
	public static Tuple<Vector32, Vector32> ClosestPointsBetweenLines(this Measurement2 first, Measurement2 second, bool unbounded) {
		if (IsParallelTo(first, second)) {
			// For parallel lines, the first origin and its projection onto the second line stand
			// in for the closest pair.
			return Tuple.Create(first.Origin, ProjectOntoLine(second, first.Origin));
		}
		Vector32 firstOrigin = first.Origin;
		Direction3D firstDirection = first.Bounds;
		Vector32 secondOrigin = second.Origin;
		Direction3D secondDirection = second.Bounds;
		Vector33 offset = firstOrigin - secondOrigin;
		double ee = VectorExtensions2.Dot(firstDirection, firstDirection);
		double eg = VectorExtensions2.Dot(firstDirection, secondDirection);
		double gg = VectorExtensions2.Dot(secondDirection, secondDirection);
		double ew = VectorExtensions2.Dot(firstDirection, offset);
		double gw = VectorExtensions2.Dot(secondDirection, offset);
		double firstParam = (eg * gw - gg * ew) / (ee * gg - eg * eg);
		double secondParam = (ee * gw - eg * ew) / (ee * gg - eg * eg);
		Vector32 onFirst;
		Vector32 onSecond;
		// When bounded, the second line acts as a ray, so a negative parameter is clamped to its
		// origin.
		if (unbounded || secondParam >= 0) {
			onFirst = firstOrigin + VectorExtensions2.Scale(firstDirection, firstParam);
			onSecond = secondOrigin + VectorExtensions2.Scale(secondDirection, secondParam);
		} else {
			onSecond = second.Origin;
			onFirst = ProjectOntoLine(first, second.Origin);
		}
		return Tuple.Create(onFirst, onSecond);
	}
	public static Vector32 ProjectOntoLine(this Measurement2 line, Vector32 point) {
		// Projects the origin-to-point vector onto the line direction and adds it back to the
		// origin.
		Vector33 projection = VectorExtensions2.ProjectOnto(GeometryHelper.VectorBetween(line.Origin, point), line.Bounds);
		return line.Origin + projection;
	}
	public static Point2D ProjectOntoVector(this PlanePoint line, Point2D point) {
		Vector2D projection = VectorMath.Project(GeometryHelper.VectorBetween(line.Origin, point), line.Direction);
		return line.Origin + projection;
	}
	public static Point2D PointAtDistance(this PlanePoint line, double distance) {
		// The point moves by the direction scaled by distance, so it is a true distance only for a
		// unit direction.
		return line.Origin + VectorMath.Scale(line.Direction, distance);
	}
	public static bool IsParallelToRay(this Measurement2 ray, LineSegment segment) {
		return VectorExtensions2.AreCoincident(ray.Bounds, segment.ComputeBearing(), 1e-10);
	}
	public static bool IsParallelTo(this Measurement2 first, Measurement2 second) {
		return VectorExtensions2.AreCoincident(first.Bounds, second.Bounds, 1e-10);
	}
	public static Vector32? IntersectPlane(this Measurement2 ray, Facet facet, float tolerance) {
		// A direction perpendicular to the normal runs along the plane, so there is no single hit.
		if (VectorExtensions2.IsPerpendicular(facet.Normal, ray.Bounds, tolerance)) {
			return null;
		}
		double distance = FacetFactory.DistanceTo(facet, ray.Origin);
		// Solves origin + t·dir on the plane: with distance 2 and dir·normal -1, t is 2. A
		// negative t puts the plane behind the origin.
		double rayParam = -1d * distance / VectorExtensions2.Dot(ray.Bounds, facet.Normal);
		if (rayParam < 0d) {
			return null;
		}
		return ray.Origin + VectorExtensions2.Scale(ray.Bounds, rayParam);
	}
	public static Vector32? IntersectTriangle(this Measurement2 ray, Triangle triangle) {
		// Möller–Trumbore test: u and v are barycentric coordinates of the hit, and the
		// determinant is the scalar triple product.
		Vector33 edge1 = GeometryHelper.VectorBetween(triangle.First(), triangle.Second());
		Vector33 edge2 = GeometryHelper.VectorBetween(triangle.First(), triangle.Third());
		Vector33 p = VectorExtensions2.Cross(ray.Bounds, edge2);
		double determinant = VectorExtensions2.Dot(edge1, p);
		// A near-zero determinant means the ray runs along the triangle's plane. Either sign
		// passes, so both faces are hit.
		if (determinant > -1e-06 && determinant < 1e-06) {
			return null;
		}
		double inverse = 1d / determinant;
		Vector33 toOrigin = ray.Origin - triangle.First();
		double u = inverse * VectorExtensions2.Dot(toOrigin, p);
		if (u < 0d || u > 1d) {
			return null;
		}
		Vector33 q = VectorExtensions2.Cross(toOrigin, edge1);
		double v = inverse * VectorExtensions2.Dot(ray.Bounds, q);
		if (v < 0d || u + v > 1d) {
			return null;
		}
		double distance = inverse * VectorExtensions2.Dot(edge2, q);
		// Hits at or behind the origin, within 1e-06, are rejected.
		if (distance > 1e-06) {
			return ray.Origin + VectorExtensions2.Scale(ray.Bounds, distance);
		}
		return null;
	}
}
