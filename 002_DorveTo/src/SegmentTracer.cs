/// <summary>
/// Locates points in a triangulation: picks a close starting triangle, then walks across edges
/// toward the point.
/// </summary>
internal sealed class SegmentTracer
{
	private TriangleSampler sampler;
	private ITriangleSource source;
	private IGeometryCalculator calculator;
	internal Cursor2 cursor;

	public SegmentTracer(ITriangleSource source, IGeometryCalculator calculator)
	{
		this.source = source;
		this.calculator = calculator;
		this.sampler = new TriangleSampler(source);
	}

	public void CopyCursorTo(ref Cursor2 other)
	{
		other.CopyTo(ref cursor);
	}

	public void Reset()
	{
		sampler.Reset();
		cursor.Triangle = null;
	}

	/// <summary>
	/// Walks from current toward point; on return current is the triangle or edge found, or the
	/// last inside triangle when the walk leaves the mesh or meets a segment.
	/// </summary>
	public LocateResult WalkToward(Point2D4 point, ref Cursor2 current, bool stopAtSegment)
	{
		var previous = default(Cursor2);
		var edge = default(NodeSlot);
		ScaledPoint origin = current.Org();
		ScaledPoint destination = current.Dest();
		ScaledPoint apex = current.Apex();

		while (true)
		{
			if (apex.X == point.X && apex.Y == point.Y)
			{
				current.Lprev();
				return LocateResult.OnVertex;
			}

			// Orientation tests of point against the two edges that meet at the apex decide which
			// neighbour to cross into.
			double destinationSide = calculator.Orient(origin, apex, point);
			double originSide = calculator.Orient(apex, destination, point);
			bool moveLeft;

			if (destinationSide > 0d)
			{
				if (originSide > 0d)
				{
					// When both edges face the point, the dot product chooses the side the point
					// leans toward along the base edge.
					moveLeft = (apex.X - point.X) * (destination.X - origin.X) + (apex.Y - point.Y) * (destination.Y - origin.Y) > 0d;
				}
				else
				{
					moveLeft = true;
				}
			}
			else if (originSide > 0d)
			{
				moveLeft = false;
			}
			else
			{
				// Neither edge faces the point, so it lies in this triangle or on one of its apex
				// edges.
				if (destinationSide == 0d)
				{
					current.Lprev();
					return LocateResult.OnEdge;
				}
				if (originSide == 0d)
				{
					current.Lnext();
					return LocateResult.OnEdge;
				}
				return LocateResult.InTriangle;
			}

			if (moveLeft)
			{
				current.Lprev(ref previous);
				destination = apex;
			}
			else
			{
				current.Lnext(ref previous);
				origin = apex;
			}
			// Crosses the chosen edge into the neighbouring triangle.
			previous.Sym(ref current);

			// With stopAtSegment, a subsegment on the crossed edge stops the walk before entering
			// the neighbour.
			if (source.HasSegments & stopAtSegment)
			{
				previous.Pivot(ref edge);
				if (edge.Node.Id != -1)
				{
					previous.CopyTo(ref current);
					return LocateResult.Outside;
				}
			}

			// Id -1 marks the outer triangle, so the point lies outside the mesh.
			if (current.Triangle.Id == -1)
			{
				previous.CopyTo(ref current);
				return LocateResult.Outside;
			}

			apex = current.Apex();
		}
	}

	/// <summary>
	/// Starts from the nearest origin among current, the remembered cursor and sampled live
	/// triangles, by squared distance, then walks.
	/// </summary>
	public LocateResult Locate(Point2D4 point, ref Cursor2 current)
	{
		var sample = default(Cursor2);
		ScaledPoint origin = current.Org();
		double bestDistance = (point.X - origin.X) * (point.X - origin.X) + (point.Y - origin.Y) * (point.Y - origin.Y);
		double distance;

		if (cursor.Triangle != null)
		{
			if (!Cursor2.IsDead(cursor.Triangle))
			{
				origin = cursor.Org();
				if (origin.X == point.X && origin.Y == point.Y)
				{
					cursor.CopyTo(ref current);
					return LocateResult.OnVertex;
				}
				distance = (point.X - origin.X) * (point.X - origin.X) + (point.Y - origin.Y) * (point.Y - origin.Y);
				if (distance < bestDistance)
				{
					cursor.CopyTo(ref current);
					bestDistance = distance;
				}
			}
		}

		sampler.Update();
		foreach (DataInfo triangle in sampler)
		{
			sample.Triangle = triangle;
			if (!Cursor2.IsDead(sample.Triangle))
			{
				origin = sample.Org();
				distance = (point.X - origin.X) * (point.X - origin.X) + (point.Y - origin.Y) * (point.Y - origin.Y);
				if (distance < bestDistance)
				{
					sample.CopyTo(ref current);
					bestDistance = distance;
				}
			}
		}

		origin = current.Org();
		ScaledPoint destination = current.Dest();
		if (origin.X == point.X && origin.Y == point.Y)
		{
			return LocateResult.OnVertex;
		}
		if (destination.X == point.X && destination.Y == point.Y)
		{
			current.Lnext();
			return LocateResult.OnVertex;
		}

		// A point right of the start edge flips to the opposite triangle so the walk starts on the
		// correct side.
		double side = calculator.Orient(origin, destination, point);
		if (side < 0d)
		{
			current.Sym();
		}
		else if (side == 0d && (origin.X < point.X) == (point.X < destination.X) && (origin.Y < point.Y) == (point.Y < destination.Y))
		{
			return LocateResult.OnEdge;
		}
		return WalkToward(point, ref current, false);
	}
}
