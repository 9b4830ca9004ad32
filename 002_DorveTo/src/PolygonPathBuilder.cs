/*
 * Splits a polygon into larger faces by pruning its triangulation. Each corner is classed convex
 * or reflex from the cross product of its incoming and outgoing directions, and interior edges
 * start as undecided diagonals. ResolveDiagonal marks as required those a reflex corner needs, and
 * the rest are removed. Outline edges and kept diagonals then form an adjacency map, walked by
 * always taking the smallest directed turn to trace each face. In the diagonals dictionary a
 * missing key means dropped, false means undecided and true means required.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Splits a polygon into faces by keeping only the diagonals of its
/// triangulation which are needed.
/// </summary>
internal static class PolygonPathBuilder
{
	/// <summary>
	/// Builds the faces of <paramref name="polygon"/> from its triangulation.
	/// </summary>
	/// <param name="polygon"> The polygon to split. </param>
	public static MeshTopology BuildPolygonPaths(ReadOnlyPointList polygon)
	{
		// The reversal happens before any lookup, so every index and corner class below refers to
		// the reversed order.
		if (!GeometryExtensions5.IsConvex(polygon))
		{
			polygon = new ReadOnlyPointList(polygon.Reverse());
		}

		// Flag every corner by the turn it makes
		var isConvexCorner = new Dictionary<Point2D, bool>();
		// Seeding with the last two points makes the wrap-around corners count too: for four
		// points the corners are classed in order 3, 0, 1, 2.
		var previous = polygon[polygon.Count - 2];
		var current = polygon[polygon.Count - 1];
		foreach (var next in polygon)
		{
			var incoming = GeometryHelper.Direction(previous, current);
			var outgoing = GeometryHelper.Direction(current, next);
			// Turns up to 0.01 still count as convex, so nearly straight corners never need a
			// diagonal; a repeated point would make Add throw.
			var isConvex = VectorMath.CrossProduct(incoming, outgoing) <= 0.01;
			isConvexCorner.Add(current, isConvex);
			previous = current;
			current = next;
		}

		var triangulation = ContourBuilder.BuildShape(polygon);

		// Every edge shared by two faces is a diagonal
		var diagonals = new Dictionary<int, bool>();
		// Keys are edge indices into GetPolygons; every entry starts false.
		for (var i = 0; i < triangulation.GetPolygons().Count; i++)
		{
			if (triangulation.GetSections()[i].Values().Count() != 1)
			{
				diagonals.Add(i, false);
			}
		}

		// These maps translate between triangulation vertex indices and polygon positions, and
		// both assume each point appears once.
		var vertexIndexByPoint = new Dictionary<Point2D, int>();
		for (var i = 0; i < triangulation.GetPoints().Count; i++)
		{
			vertexIndexByPoint.Add(triangulation.GetPoints()[i], i);
		}

		var polygonIndexByPoint = new Dictionary<Point2D, int>();
		for (var i = 0; i < polygon.Count; i++)
		{
			polygonIndexByPoint.Add(polygon[i], i);
		}

		// Drop the diagonals which no corner needs
		for (var i = 0; i < polygon.Count; i++)
		{
			var point = polygon[i];
			var vertexIndex = vertexIndexByPoint[point];
			var convex = isConvexCorner[point];

			foreach (var edgeIndex in triangulation.GetTexts()[vertexIndex].GetValues())
			{
				// Edges already dropped, already required, or not diagonals at all are skipped.
				if (!diagonals.ContainsKey(edgeIndex) || diagonals[edgeIndex])
				{
					continue;
				}

				var edge = triangulation.GetPolygons()[edgeIndex];
				var otherVertex = edge.Start == vertexIndex ? edge.End : edge.Start;
				var otherPoint = triangulation.GetPoints()[otherVertex];
				var otherIndex = polygonIndexByPoint[otherPoint];
				var otherConvex = isConvexCorner[otherPoint];

				// A diagonal between two convex corners is dropped at once; otherwise each reflex
				// end is asked through ResolveDiagonal, and the edge is removed only when no
				// reflex end needs it.
				if (convex)
				{
					if (otherConvex)
					{
						diagonals.Remove(edgeIndex);
					}
					else if (!ResolveDiagonal(diagonals, polygon, otherIndex, triangulation, otherVertex, edgeIndex))
					{
						diagonals.Remove(edgeIndex);
					}
				}
				else if (!ResolveDiagonal(diagonals, polygon, i, triangulation, vertexIndex, edgeIndex))
				{
					if (otherConvex)
					{
						diagonals.Remove(edgeIndex);
					}
					else if (!ResolveDiagonal(diagonals, polygon, otherIndex, triangulation, otherVertex, edgeIndex))
					{
						diagonals.Remove(edgeIndex);
					}
				}
			}
		}

		// Connect every corner to the next one and to its kept diagonals
		var adjacency = new Dictionary<int, HashSet<int>>();
		for (var i = 0; i < polygon.Count; i++)
		{
			// Outline edges are stored one way, from each corner to the next, with the modulo
			// linking the last corner back to 0, while diagonals are added both ways because two
			// faces share each.
			var nextIndex = (i + 1) % polygon.Count;
			adjacency.Add(i, new HashSet<int> { nextIndex });
		}

		foreach (var diagonal in diagonals)
		{
			if (!diagonal.Value)
			{
				// After pruning, a diagonal still undecided is an error.
				throw new Exception(StringResolver.ResolveString(-1973029807));
			}

			var edge = triangulation.GetPolygons()[diagonal.Key];
			var startIndex = polygonIndexByPoint[triangulation.GetPoints()[edge.Start]];
			var endIndex = polygonIndexByPoint[triangulation.GetPoints()[edge.End]];
			adjacency[startIndex].Add(endIndex);
			adjacency[endIndex].Add(startIndex);
		}

		// Walk the connections, always taking the smallest turn, to collect the faces
		var paths = new List<FacePath>();
		while (adjacency.Any())
		{
			// Each face starts from whichever directed edge remains first; neighbour sets that
			// empty are removed so the outer loop can end.
			var first = adjacency.First();
			var start = first.Key;
			var neighbours = first.Value;
			var second = neighbours.First();
			neighbours.Remove(second);
			if (neighbours.Count == 0)
			{
				adjacency.Remove(start);
			}

			var visited = new HashSet<int>();
			var path = new List<int>();
			path.Add(start);
			path.Add(second);
			visited.Add(second);

			var closed = false;
			var previousIndex = start;
			var currentIndex = second;
			while (!closed)
			{
				var previousPoint = polygon[previousIndex];
				var currentPoint = polygon[currentIndex];
				var back = GeometryHelper.VectorBetween(currentPoint, previousPoint);
				var candidates = adjacency[currentIndex];
				var best = -1;
				var bestAngle = double.MaxValue;

				foreach (var candidate in candidates)
				{
					if (visited.Contains(candidate))
					{
						continue;
					}

					var candidatePoint = polygon[candidate];
					var forward = GeometryHelper.VectorBetween(currentPoint, candidatePoint);
					// Taking the smallest directed angle from the backward vector picks the
					// tightest turn, which keeps the walk on one face.
					var angle = VectorMath.DirectedAngleTo(back, forward, false).Ordinate;
					if (angle < bestAngle)
					{
						bestAngle = angle;
						best = candidate;
					}
				}

				// Each followed edge is consumed, so no directed edge is walked twice.
				candidates.Remove(best);
				if (candidates.Count == 0)
				{
					adjacency.Remove(currentIndex);
				}

				// The start corner is never added to visited, so it stays selectable and closes
				// the face.
				if (path[0] != best)
				{
					path.Add(best);
					visited.Add(best);
					previousIndex = currentIndex;
					currentIndex = best;
				}
				else
				{
					closed = true;
				}
			}

			if (path.Count > 2)
			{
				paths.Add(new FacePath(path));
			}
		}

		return new MeshTopology(polygon, paths);
	}

	/// <summary>
	/// Marks the diagonals at a corner which are the only ones splitting
	/// off its incoming or outgoing side, and tells whether the given diagonal is needed.
	/// </summary>
	private static bool ResolveDiagonal(IDictionary<int, bool> diagonals, ReadOnlyPointList polygon, int polygonIndex,
		IProjectCollections triangulation, int vertexIndex, int edgeIndex)
	{
		// An edge already required returns true and one already dropped returns false without
		// further work.
		if (diagonals.ContainsKey(edgeIndex))
		{
			if (diagonals[edgeIndex])
			{
				return true;
			}
		}
		else
		{
			return false;
		}

		var previousIndex = polygonIndex > 0 ? polygonIndex - 1 : polygon.Count - 1;
		var nextIndex = (polygonIndex + 1) % polygon.Count;
		try
		{
			_ = polygon[previousIndex];
			_ = polygon[nextIndex];
		}
		catch (Exception)
		{
			return false;
		}

		var previous = polygon[previousIndex];
		var next = polygon[nextIndex];
		var current = polygon[polygonIndex];
		var incoming = GeometryHelper.VectorBetween(previous, current);
		var outgoing = GeometryHelper.VectorBetween(current, next);

		var incomingCandidates = new HashSet<int>();
		var outgoingCandidates = new HashSet<int>();
		// Each remaining diagonal at the corner is oriented away from it; a non-positive cross
		// product with the incoming or outgoing side puts it among that side's candidates.
		foreach (var candidate in triangulation.GetTexts()[vertexIndex].GetValues())
		{
			if (!diagonals.ContainsKey(candidate))
			{
				continue;
			}

			var edge = triangulation.GetPolygons()[candidate];
			var direction = edge.Start == vertexIndex
				? GeometryHelper.VectorBetween(triangulation.GetPoints()[edge.Start], triangulation.GetPoints()[edge.End])
				: GeometryHelper.VectorBetween(triangulation.GetPoints()[edge.End], triangulation.GetPoints()[edge.Start]);

			if (VectorMath.CrossProduct(incoming, direction) <= 0)
			{
				incomingCandidates.Add(candidate);
			}

			if (VectorMath.CrossProduct(outgoing, direction) <= 0)
			{
				outgoingCandidates.Add(candidate);
			}
		}

		// When only one diagonal qualifies for a side, it is marked required; this can mark edges
		// other than edgeIndex, and the return value reports only edgeIndex.
		if (incomingCandidates.Count == 1)
		{
			diagonals[incomingCandidates.First()] = true;
		}

		if (outgoingCandidates.Count == 1)
		{
			diagonals[outgoingCandidates.First()] = true;
		}

		return diagonals[edgeIndex];
	}
}
