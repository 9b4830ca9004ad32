using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Triangle helpers over two shapes: Triangle with 3D corners and TripleSet with 2D corners;
/// Projection supplies cached edge dot products for barycentric work.
/// </summary>
internal static class TriangleGeometry
{
	/// <summary>
	/// Returns null when any two corners are equal, by Point2D equality; collinear but distinct
	/// corners still make a triangle.
	/// </summary>
	public static TripleSet MakeTriangleOrNull(
		Point2D p1,
		Point2D p2,
		Point2D p3)
	{
		var allCorners = new[] { p1, p2, p3 };
		var distinctCorners = new HashSet<Point2D>(allCorners).ToList();

		if (distinctCorners.Count < 3)
		{
			return null;
		}

		return new TripleSet(p1, p2, p3);
	}

	public static TripleSet ToTriangle2D(this Triangle triangle)
	{
		return new TripleSet(
			GeometryHelper.ToPoint2D(triangle.GetFirstCorner()),
			GeometryHelper.ToPoint2D(triangle.GetSecondCorner()),
			GeometryHelper.ToPoint2D(triangle.GetThirdCorner()));
	}

	public static double Area(this Triangle triangle)
	{
		return Area(triangle.GetFirstCorner(), triangle.GetSecondCorner(), triangle.GetThirdCorner());
	}

	/// <summary>
	/// Half the length of the cross product of two edges, so the result is never negative and
	/// includes any tilt in Z.
	/// </summary>
	public static double Area(Vector32 first, Vector32 second, Vector32 third)
	{
		var firstEdge = second - first;
		var secondEdge = third - first;
		var cross = VectorExtensions2.Cross(firstEdge, secondEdge);

		return cross.Length / 2d;
	}

	public static double Area(this TripleSet triangle)
	{
		return Area(triangle.GetFirst(), triangle.GetSecond(), triangle.GetThird());
	}

	/// <summary>
	/// Shoelace formula in XY only. Example: (0,0), (4,0), (0,3) gives |0 + 4*3 + 0| / 2 = 6.
	/// </summary>
	public static double Area(Point2D first, Point2D second, Point2D third)
	{
		return Math.Abs(first.X * (third.Y - second.Y) + second.X * (first.Y - third.Y) + third.X * (second.Y - first.Y)) / 2d;
	}

	public static double Perimeter(this TripleSet triangle)
	{
		var side1 = GeometryHelper.Distance(triangle.GetFirst(), triangle.GetSecond());
		var side2 = GeometryHelper.Distance(triangle.GetSecond(), triangle.GetThird());
		var side3 = GeometryHelper.Distance(triangle.GetThird(), triangle.GetFirst());

		return side1 + side2 + side3;
	}

	public static double Perimeter(this Triangle triangle)
	{
		var side1 = GeometryHelper.Distance(triangle.GetFirstCorner(), triangle.GetSecondCorner());
		var side2 = GeometryHelper.Distance(triangle.GetSecondCorner(), triangle.GetThirdCorner());
		var side3 = GeometryHelper.Distance(triangle.GetThirdCorner(), triangle.GetFirstCorner());

		return side1 + side2 + side3;
	}

	public static bool Contains(this Triangle triangle, Point2D target)
	{
		return triangle.ToTriangle2D().Contains(target);
	}

	/// <summary>
	/// Despite the name, this returns the unit normal of the corner plane; a degenerate triangle
	/// leaves nothing to normalise.
	/// </summary>
	public static Direction3D ComputeCircumradius(this Triangle triangle)
	{
		var firstEdge = GeometryHelper.Vector(triangle.GetFirstCorner(), triangle.GetSecondCorner());
		var secondEdge = GeometryHelper.Vector(triangle.GetFirstCorner(), triangle.GetThirdCorner());

		return VectorExtensions2.ToUnitVector(VectorExtensions2.Cross(firstEdge, secondEdge));
	}

	/// <summary>
	/// Checks the XY projection, so a vertical triangle counts as degenerate even when its 3D area
	/// is nonzero.
	/// </summary>
	public static bool IsDegenerate(this Triangle triangle)
	{
		var flat = triangle.ToTriangle2D();
		if (flat.GetFirst() == flat.GetSecond() || flat.GetFirst() == flat.GetThird() || flat.GetSecond() == flat.GetThird())
		{
			return true;
		}

		return GeometryHelper.AreCollinear(flat.GetFirst(), flat.GetSecond(), flat.GetThird());
	}

	/// <summary>
	/// Strict interior test: a point on an edge or corner gives u, v or u+v on the boundary and
	/// returns false.
	/// </summary>
	public static bool Contains(this TripleSet polygon, Point2D target)
	{
		var FirstVector = new Vector33(polygon.GetThird().X - polygon.GetFirst().X, polygon.GetThird().Y - polygon.GetFirst().Y, 0d);
		var SecondVector = new Vector33(polygon.GetSecond().X - polygon.GetFirst().X, polygon.GetSecond().Y - polygon.GetFirst().Y, 0d);
		var yx = new Vector33(target.X - polygon.GetFirst().X, target.Y - polygon.GetFirst().Y, 0d);

		var dot00 = VectorExtensions2.Dot(FirstVector, FirstVector);
		var dot01 = VectorExtensions2.Dot(FirstVector, SecondVector);
		var dot02 = VectorExtensions2.Dot(FirstVector, yx);
		var dot11 = VectorExtensions2.Dot(SecondVector, SecondVector);
		var dot12 = VectorExtensions2.Dot(SecondVector, yx);

		// Zero when the corners are collinear or coincident, which makes the inverse infinite and
		// the weights infinite or NaN.
		var inverDeno = 1 / (dot00 * dot11 - dot01 * dot01);

		var u = (dot11 * dot02 - dot01 * dot12) * inverDeno;
		if (u <= 0)
		{
			return false;
		}

		var v = (dot00 * dot12 - dot01 * dot02) * inverDeno;
		if (v <= 0)
		{
			return false;
		}
		if (u + v >= 1)
		{
			return false;
		}
		return true;
	}

	public static Envelope ToVertexRing(this Triangle triangle)
	{
		return GeometryExtensions.BoundsOf(new List<Vector32>
			{
				triangle.GetFirstCorner(),
				triangle.GetSecondCorner(),
				triangle.GetThirdCorner()
			});
	}

	public static Triangle OrderVertices(Vector32 first, Vector32 second, Vector32 third)
	{
		ReadOnlyPointList polygon = GeometryExtensions5.BuildPolygon(new List<Point2D>
			{
				GeometryHelper.ToPoint2D(first),
				GeometryHelper.ToPoint2D(second),
				GeometryHelper.ToPoint2D(third)
			});
		// A null polygon is treated as convex, so a failed build still takes the convex ordering.
		bool isConvex = polygon == null || GeometryExtensions5.IsConvex(polygon);

		Vector32 start, middle, end;
		// Picks as start whichever corner IsStartBeforeEnd3D ranks first; the convexity flag then
		// swaps middle and end.
		if (GeometryExtensions3.IsStartBeforeEnd3D(new LineSegment(first, second)))
		{
			if (GeometryExtensions3.IsStartBeforeEnd3D(new LineSegment(first, third)))
			{
				start = first;
				if (isConvex)
				{
					middle = second;
					end = third;
				}
				else
				{
					middle = third;
					end = second;
				}
			}
			else
			{
				start = third;
				if (isConvex)
				{
					middle = first;
					end = second;
				}
				else
				{
					middle = second;
					end = first;
				}
			}
		}
		else if (GeometryExtensions3.IsStartBeforeEnd3D(new LineSegment(second, third)))
		{
			start = second;
			if (isConvex)
			{
				middle = third;
				end = first;
			}
			else
			{
				middle = first;
				end = third;
			}
		}
		else
		{
			start = third;
			if (isConvex)
			{
				middle = first;
				end = second;
			}
			else
			{
				middle = second;
				end = first;
			}
		}

		return new Triangle(start, middle, end);
	}

	public static Triangle OrderVertices(Triangle triangle)
	{
		return OrderVertices(triangle.GetFirstCorner(), triangle.GetSecondCorner(), triangle.GetThirdCorner());
	}

	public static Vector32 Centroid(this Projection triangle)
	{
		var x = (triangle.GetFirstCorner().X + triangle.GetSecondCorner().X + triangle.GetThirdCorner().X) / 3;
		var y = (triangle.GetFirstCorner().Y + triangle.GetSecondCorner().Y + triangle.GetThirdCorner().Y) / 3;
		var z = (triangle.GetFirstCorner().Z + triangle.GetSecondCorner().Z + triangle.GetThirdCorner().Z) / 3;

		return new Vector32(x, y, z);
	}

	/// <summary>
	/// Accepts points up to 1e-5 outside an edge in barycentric weight, so points on edges and
	/// corners still get a height.
	/// </summary>
	public static double? InterpolateZInclusive(this Projection triangle, Point2D target)
	{
		double alpha, beta, r;

		triangle.ComputeBarycentric(target, out alpha, out beta, out r);

		const double EPSILON = 0.00001d;

		// Written so that NaN weights (a triangle flat in plan) also give no height.
		if (!(alpha >= -EPSILON && beta >= -EPSILON && r >= -EPSILON))
		{
			return null;
		}

		return alpha * triangle.GetFirstCorner().Z + beta * triangle.GetSecondCorner().Z + r * triangle.GetThirdCorner().Z;
	}

	public static double InterpolateFromBarycentric(this Projection triangle, double alpha, double beta, double r)
	{
		return alpha * triangle.GetFirstCorner().Z + beta * triangle.GetSecondCorner().Z + r * triangle.GetThirdCorner().Z;
	}

	/// <summary>
	/// Rejects edges and corners: every weight must exceed 1e-7, so only points strictly inside get
	/// a height.
	/// </summary>
	public static double? InterpolateZStrict(this Projection triangle, Point2D target)
	{
		double alpha, beta, r;
		triangle.ComputeBarycentric(target, out alpha, out beta, out r);

		const double EPSILON = 0.0000001d;

		if (!(alpha > EPSILON && beta > EPSILON && r > EPSILON))
		{
			return null;
		}

		return alpha * triangle.GetFirstCorner().Z + beta * triangle.GetSecondCorner().Z + r * triangle.GetThirdCorner().Z;
	}

	public static ValueTuple<Vector32, double> ClosestPointWithDistance(this Projection triangle,
		Vector32 point)
	{
		var distance = triangle.DistanceAlongNormal(point);

		// Moves the point back along the normal by its signed distance, landing it on the
		// triangle's plane.
		var nearestPoint = point - VectorExtensions2.Scale((IPoint3D)triangle.GetNormal(), distance);

		return new ValueTuple<Vector32, double>(nearestPoint, distance);
	}

	/// <summary>
	/// Signed: positive on the side the normal points to; GetNormal is assumed to be unit length
	/// for this to be a distance.
	/// </summary>
	public static double DistanceAlongNormal(this Projection triangle, Vector32 point)
	{
		var offset = GeometryHelper.Vector(triangle.GetFirstCorner(), point);

		return VectorExtensions2.Dot((IPoint3D)triangle.GetNormal(), offset);
	}

	public static ItemSequence ToEnvelope(this Triangle triangle)
	{
		return GeometryExtensions5.BuildRing(triangle.GetCorners());
	}

	public static ReadOnlyPointList ToPolygon(this TripleSet triangle)
	{
		return GeometryExtensions5.BuildPolygon(triangle.GetAll());
	}

	/// <summary>
	/// Barycentric Coordinate from x,y ,
	/// instance is plane with z value
	/// </summary>
	public static void ComputeBarycentric(this Projection instance, Point2D target,
		out double alpha, out double beta, out double r)
	{
		var yx = target - GeometryHelper.ToPoint2D(instance.GetFirstCorner());

		var dot02 = VectorMath.Dot(yx, instance.GetFirstEdge());
		var dot12 = VectorMath.Dot(yx, instance.GetSecondEdge());

		// beta weights the second corner and r the third; alpha takes the rest so the three always
		// sum to 1.
		beta = (instance.GetDot11() * dot02 - instance.GetDot01() * dot12) * instance.GetInverseDenominator();
		r = (instance.GetDot00() * dot12 - instance.GetDot01() * dot02) * instance.GetInverseDenominator();
		alpha = 1 - beta - r;
	}
}
