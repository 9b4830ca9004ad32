/// <summary>
/// Tests whether a point lies inside a polygon by casting a ray toward +X and counting the edges it
/// crosses. Polygons with 100 points or fewer use the direct containment helper. Larger ones store
/// their edges in a spatial index, and only nodes whose bounds can meet the ray are searched.
/// </summary>
internal sealed class PolygonContainment
{
	private readonly SpatialIndex index;
	private readonly ReadOnlyPointList points;
	public PolygonContainment(ReadOnlyPointList a) {
		points = a;
		if (a.Count > 100)
		{
			Rectangle2 b = GeometryExtensions5.ToShape(a);
			// For a 60 by 30 bounding box the size is (60 + 30) / 6 = 15.
			double c = (b.GetWidth() + b.GetHeight()) / 6d;
			index = new SpatialIndex(c, 25, c);
			index.Insert((System.Collections.Generic.IEnumerable<PointPair2>)GeometryExtensions5.GetEdges(a));
			return;
		}
		index = null;
	}

	public ReadOnlyPointList GetPoints()
	{
		return points;
	}

	public bool IsInside(Point2D a)
	{
		if (index == null)
		{
			return GeometryExtensions5.ContainsPoint(GetPoints(), a);
		}
		NodeIndex<System.Collections.Generic.HashSet<PointPair2>> b = index.GetIndex();
		// A set makes sure an edge reached both through the nodes and through the index items is
		// counted once.
		System.Collections.Generic.HashSet<PointPair2> c = new System.Collections.Generic.HashSet<PointPair2>();
		foreach (VersionTriple e in b.GetRegistered())
		{
			foreach (PointPair2 g in CollectCrossings(b, e, a))
			{
				c.Add(g);
			}
		}
		foreach (PointPair2 h in index.GetItems())
		{
			if (Crosses(a, h))
			{
				c.Add(h);
			}
		}
		// An odd number of crossings means the point is inside.
		return c.Count % 2 == 1;
	}

	private static System.Collections.Generic.HashSet<PointPair2> CollectCrossings(NodeIndex<System.Collections.Generic.HashSet<PointPair2>> a, VersionTriple b, Point2D c)
	{
		System.Collections.Generic.HashSet<PointPair2> d = new System.Collections.Generic.HashSet<PointPair2>();
		Rectangle2 e = a.GetRelation(b);
		// A node lying wholly left of the point, or missing the point's Y, cannot be crossed by
		// the ray.
		if (e.GetMaxX() >= c.X)
		{
			if (e.GetMinY() <= c.Y && e.GetMaxY() >= c.Y)
			{
				if (a.ContainsInstance(b))
				{
					foreach (PointPair2 g in a.GetInstance(b))
					{
						if (Crosses(c, g))
						{
							d.Add(g);
						}
					}
				}
				else
				{
					foreach (VersionTriple l in TileGrid.Children2D(b))
					{
						foreach (PointPair2 m in CollectCrossings(a, l, c))
						{
							d.Add(m);
						}
					}
				}
			}
		}
		return d;
	}

	private static bool Crosses(Point2D a, PointPair2 b)
	{
		// An edge counts only when its ends lie on opposite sides of the point's Y. This also
		// rules out horizontal edges before the division below.
		if (b.Start.Y > a.Y == b.End.Y > a.Y)
		{
			return false;
		}
		// For edge (0,0) to (10,10) and point (3,5), the crossing X is 10 * 5 / 10 + 0 = 5, and 3
		// < 5 gives true.
		return a.X < (b.End.X - b.Start.X) * (a.Y - b.Start.Y) / (b.End.Y - b.Start.Y) + b.Start.X;
	}

}
