/*
 * Extension tests against the half-spaces formed by a TetraFacets' facets. A point counts as
 * inside a facet when FacetFactory.DistanceTo is zero or more. Each test returns false when
 * GetFacets() is null. With an empty facet list, a test returns true, because no facet rejects
 * anything.
 */
using System;

internal static class GeometryExtensions2
{
	public static bool IsWithinBounds(this TetraFacets facets, Envelope envelope)
	{
		if (facets.GetFacets() == null)
		{
			return false;
		}

		foreach (Facet facet in facets.GetFacets())
		{
			// Each axis picks the envelope corner furthest along the facet normal. For example,
			// normal (1,-1,0) picks maxX, minY, minZ. If even that corner lies behind the facet,
			// the whole box is outside it. A true result means the box reaches into every
			// half-space.
			double x = facet.Normal.X > 0d ? envelope.GetMaxX() : envelope.GetMinX();
			double y = facet.Normal.Y > 0d ? envelope.GetMaxY() : envelope.GetMinY();
			double z = facet.Normal.Z > 0d ? envelope.GetMaxZ() : envelope.GetMinZ();
			if (FacetFactory.DistanceTo(facet, new Vector32(x, y, z)) < 0d)
			{
				return false;
			}
		}

		return true;
	}

	public static bool IsPointInside(this TetraFacets facets, Vector32 point)
	{
		if (facets.GetFacets() == null)
		{
			return false;
		}

		foreach (Facet facet in facets.GetFacets())
		{
			// A distance of exactly zero counts as inside, so points on a facet pass.
			if (FacetFactory.DistanceTo(facet, point) < 0d)
			{
				return false;
			}
		}

		return true;
	}

	public static bool IntersectsSegment(this TetraFacets facets, LineSegment segment)
	{
		if (facets.GetFacets() == null)
		{
			return false;
		}

		foreach (Facet facet in facets.GetFacets())
		{
			bool startOutside = FacetFactory.DistanceTo(facet, segment.start) < 0d;
			bool endOutside = FacetFactory.DistanceTo(facet, segment.end) < 0d;
			// Both endpoints behind the same facet means no part of the segment can be in that
			// half-space.
			if (startOutside && endOutside)
			{
				return false;
			}

			if (startOutside || endOutside)
			{
				// If Intersect throws, hit stays null. The segment is then left unclipped for this
				// facet, and the loop moves on.
				Vector32? hit = null;
				try
				{
					hit = FacetFactory.Intersect(facet, segment, float.Epsilon);
				}
				catch (Exception)
				{
				}

				if (hit.HasValue)
				{
					// The outside endpoint is replaced by the hit point. Later facets therefore
					// test only the part that survived the earlier ones.
					if (startOutside)
					{
						segment = new LineSegment(hit.Value, segment.end);
					}
					else
					{
						segment = new LineSegment(segment.start, hit.Value);
					}
				}
			}
		}

		return true;
	}

	public static bool ContainsTriangle(this TetraFacets facets, Triangle triangle)
	{
		if (facets.GetFacets() == null)
		{
			return false;
		}

		LineSegment side1 = new LineSegment(triangle.GetA(), triangle.GetB());
		LineSegment side2 = new LineSegment(triangle.GetB(), triangle.GetC());
		LineSegment side3 = new LineSegment(triangle.GetC(), triangle.GetA());

		// The || operators stop at the first side that passes.
		return IntersectsSegment(facets, side1)
			|| IntersectsSegment(facets, side2)
			|| IntersectsSegment(facets, side3);
	}
}
