using System;

/// <summary>
/// Intersects rays with a surface described by a square grid of heights.
/// </summary>
internal static class SurfaceIntersector
{
	/// <summary>
	/// Finds the point where a ray hits the height grid stored in <paramref name="heights"/> .
	/// </summary>
	/// <param name="boxMin"> The minimum corner of the box holding the surface. </param>
	/// <param name="boxMax"> The maximum corner of the box holding the surface. </param>
	/// <param name="origin"> The origin of the grid. </param>
	/// <param name="extent"> The size of the grid along each axis. </param>
	/// <param name="heights"> An array of heights representing a square with sides of length <paramref name="size"/> . </param>
	/// <param name="size"> The length of a side of the square. </param>
	/// <param name="rayBase"> The base of the ray. </param>
	/// <param name="rayDirection"> The heading of the ray. </param>
	/// <returns> The hit point, or null when the ray misses the surface. </returns>
	public static Vector34? TraceSurfaceHit(Vector34 boxMin, Vector34 boxMax, Vector34 origin, Vector34 extent,
		float[] heights, int size, Vector34 rayBase, Vector34 rayDirection)
	{
		// Entry and exit come back in grid-relative units, 0 to 1 across the grid on each axis.
		var entryExit = ClipRayToBox(boxMin, boxMax, origin, extent, rayBase, rayDirection);

		if (entryExit != null)
		{
			Vector34? hit;
			try
			{
				hit = MarchHeightGrid(heights, size, origin, extent, entryExit.Item1, entryExit.Item2);
			}
			catch (Exception exception)
			{
				throw new ArgumentException(
					$"Failed at {rayBase}, {rayDirection} with <{exception.Message}>");
			}

			if (hit.HasValue)
			{
				// Scale the relative hit back to world units. For example, origin.X 100, extent.X
				// 50 and hit.X 0.5 give 125.
				float x = origin.X + extent.X * hit.Value.X;
				float y = origin.Y + extent.Y * hit.Value.Y;
				float z = origin.Z + extent.Z * hit.Value.Z;
				return new Vector34(x, y, z);
			}
		}

		return null;
	}

	/// <summary>
	/// Looks up the interpolated height of the grid at a point of the plane.
	/// </summary>
	/// <param name="origin"> The origin of the grid. </param>
	/// <param name="extent"> The size of the grid along each axis. </param>
	/// <param name="heights"> An array of heights representing a square with sides of length <paramref name="size"/> . </param>
	/// <param name="size"> The length of a side of the square. </param>
	/// <param name="point"> The point to look up. </param>
	/// <returns> The height, or null when the point lies outside the grid. </returns>
	public static float? LookupGridHeight(Vector34 origin, Vector34 extent, float[] heights, int size, Point22 point)
	{
		var deltaX = (point.X - origin.X) / extent.X;
		if (deltaX < 0 || deltaX > 1)
		{
			return null;
		}
		// The plane point's Y is matched against the grid's Z axis, because heights run along Y.
		var deltaY = (point.Y - origin.Z) / extent.Z;
		if (deltaY < 0 || deltaY > 1)
		{
			return null;
		}

		// Convert to column and row units. With origin.X 10, extent.X 20 and size 5, point.X 15
		// gives deltaX 0.25 and column 1.0. Both edges, 0 and 1, count as inside.
		var interpolatedX = deltaX * (size - 1);
		var interpolatedY = deltaY * (size - 1);

		var vec = new Point22(interpolatedX, interpolatedY);
		var out1 = SampleGrid(heights, size, vec);
		// Sampled heights are fractions of extent.Y above origin.Y.
		return origin.Y + out1 * extent.Y;
	}

	/// <summary>
	/// Clips a ray to a box and returns the entry and exit points
	/// relative to the grid's origin and extent.
	/// </summary>
	private static Tuple<Vector34, Vector34> ClipRayToBox(Vector34 boxMin, Vector34 boxMax, Vector34 origin,
		Vector34 extent, Vector34 rayBase, Vector34 rayDirection)
	{
		Vector34 entry;
		Vector34 exit;

		// From inside the box the base is the entry, and only the nearest far plane matters.
		if (IsInsideBox(boxMin, boxMax, rayBase))
		{
			entry = rayBase;
			float rowLowerBound = float.PositiveInfinity;

			if (rayDirection.X != 0)
			{
				var aprime = (boxMin.X - rayBase.X) / rayDirection.X;
				var bprime = (boxMax.X - rayBase.X) / rayDirection.X;
				// Per axis, Max gives the far plane. The smallest far plane over all axes is where
				// the ray leaves.
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}

			if (rayDirection.Y != 0)
			{
				var aprime = (boxMin.Y - rayBase.Y) / rayDirection.Y;
				var bprime = (boxMax.Y - rayBase.Y) / rayDirection.Y;
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}

			if (rayDirection.Z != 0)
			{
				var aprime = (boxMin.Z - rayBase.Z) / rayDirection.Z;
				var bprime = (boxMax.Z - rayBase.Z) / rayDirection.Z;
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}

			exit = rayBase + rayDirection * rowLowerBound;
		}
		else
		{
			float rowUpperBound = float.NegativeInfinity;
			float rowLowerBound = float.PositiveInfinity;

			if (rayDirection.X != 0)
			{
				var aprime = (boxMin.X - rayBase.X) / rayDirection.X;
				var bprime = (boxMax.X - rayBase.X) / rayDirection.X;

				rowUpperBound = Math.Max(rowUpperBound, Math.Min(aprime, bprime));
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}
			else if (rayBase.X < boxMin.X || rayBase.X > boxMax.X)
			{
				return null;
			}

			if (rayDirection.Y != 0)
			{
				var aprime = (boxMin.Y - rayBase.Y) / rayDirection.Y;
				var bprime = (boxMax.Y - rayBase.Y) / rayDirection.Y;

				rowUpperBound = Math.Max(rowUpperBound, Math.Min(aprime, bprime));
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}
			else if (rayBase.Y < boxMin.Y || rayBase.Y > boxMax.Y)
			{
				return null;
			}

			if (rayDirection.Z != 0)
			{
				var aprime = (boxMin.Z - rayBase.Z) / rayDirection.Z;
				var bprime = (boxMax.Z - rayBase.Z) / rayDirection.Z;

				rowUpperBound = Math.Max(rowUpperBound, Math.Min(aprime, bprime));
				rowLowerBound = Math.Min(rowLowerBound, Math.Max(aprime, bprime));
			}
			else if (rayBase.Z < boxMin.Z || rayBase.Z > boxMax.Z)
			{
				return null;
			}

			// The ray enters at the latest near plane and leaves at the earliest far plane. It
			// meets the box only if these overlap, and only ahead of the base.
			if (rowLowerBound >= rowUpperBound)
			{
				if (rowLowerBound < 0)
				{
					return null;
				}

				entry = rayBase + rayDirection * rowUpperBound;
				exit = rayBase + rayDirection * rowLowerBound;
			}
			else
			{
				return null;
			}
		}

		// Express both points relative to the grid, so the grid spans 0 to 1.
		var entryOffset = entry - origin;
		var relativeEntry = new Vector34(entryOffset.X / extent.X, entryOffset.Y / extent.Y, entryOffset.Z / extent.Z);
		var exitOffset = exit - origin;
		var relativeExit = new Vector34(exitOffset.X / extent.X, exitOffset.Y / extent.Y, exitOffset.Z / extent.Z);
		return new Tuple<Vector34, Vector34>(relativeEntry, relativeExit);
	}

	/// <summary>
	/// Checks whether <paramref name="point"/> lies inside the box, with a small tolerance.
	/// </summary>
	private static bool IsInsideBox(Vector34 boxMin, Vector34 boxMax, Vector34 point)
	{
		double x = point.X;
		double y = point.Y;
		double z = point.Z;

		// Points on the faces, within a tolerance of 1e-10, count as inside.
		return x - boxMin.X >= -1e-10
			&& x - boxMax.X <= 1e-10
			&& y - boxMin.Y >= -1e-10
			&& y - boxMax.Y <= 1e-10
			&& z - boxMin.Z >= -1e-10
			&& z - boxMax.Z <= 1e-10;
	}

	/// <summary>
	/// Walks the grid from <paramref name="entry"/> to <paramref name="exit"/> until the
	/// ray passes below the surface.
	/// </summary>
	/// <returns> The hit point relative to the grid, or null when there is none. </returns>
	private static Vector34? MarchHeightGrid(float[] heights, int size, Vector34 origin, Vector34 extent,
		Vector34 entry, Vector34 exit)
	{
		float cellCount = size - 1;
		float cellSize = 1f / cellCount;
		// Work in cell units. For example, size 5 gives 4 cells, and entry.X 0.5 maps to column 2.
		Point22 current = entry.ToXZ() * cellCount;
		Point22 span = exit.ToXZ() * cellCount - current;
		float spanLength = span.Length();
		// Rounding up keeps every step at most one cell long. A span of 2.5 gives 3 steps of about
		// 0.83.
		int steps = (int)Math.Ceiling(spanLength);

		float height;
		try
		{
			height = SampleGrid(heights, size, current);
		}
		catch (IndexOutOfRangeException)
		{
			throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973133568), size, current)
				+ string.Format(StringResolver.ResolveString(-1973137193), entry, exit)
				+ string.Format(StringResolver.ResolveString(-1973137156), origin, extent));
		}

		// A zero XZ span only happens for a vertical ray. The surface height at the entry is
		// returned.
		if (steps == 0)
		{
			return new Vector34(entry.X, height, entry.Z);
		}

		Point22 step = span.Normalized() * (spanLength / steps);
		float rayStep = (exit.Y - entry.Y) / steps;
		float rayHeight = entry.Y;
		// The ray is taken to start above the surface and the entry is not tested. The first
		// sample where the ray is at or below the surface counts as the hit.
		bool startsAbove = true;

		for (int i = 1; i <= steps; i++)
		{
			float lastRayHeight = rayHeight;
			float lastHeight = height;
			Point22 lastPoint = current;

			if (i < steps)
			{
				current += step;
				rayHeight += rayStep;
			}
			else
			{
				// The last step snaps to the exact exit, so accumulated float drift cannot
				// overshoot the grid.
				current = exit.ToXZ() * cellCount;
				rayHeight = exit.Y;
			}

			try
			{
				height = SampleGrid(heights, size, current);
			}
			catch (IndexOutOfRangeException)
			{
				throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973133568), size, current)
					+ string.Format(StringResolver.ResolveString(-1973137230), i, entry, exit)
					+ string.Format(StringResolver.ResolveString(-1973137156), origin, extent));
			}

			bool isAbove = rayHeight > height;
			if (startsAbove != isAbove)
			{
				if (height == rayHeight)
				{
					// cellSize turns cell units back into the 0..1 range.
					return new Vector34(current.X * cellSize, height, current.Y * cellSize);
				}

				// Find where the ray-minus-surface gap crosses zero along the last step. Ray 0.6
				// to 0.4 over a flat 0.5 gives 0.1 / 0.2 = 0.5, the midpoint.
				float fraction = (lastRayHeight - lastHeight) / (height - lastHeight - rayStep);
				Point22 crossing = lastPoint + fraction * step;
				float crossingHeight = lastRayHeight + fraction * rayStep;
				return new Vector34(crossing.X * cellSize, crossingHeight, crossing.Y * cellSize);
			}
		}

		return null;
	}

	/// <summary>
	/// Interpolates the <paramref name="array"/> representing a grid of heights at a point.
	/// </summary>
	/// <param name="array"> An array of heights representing a square with side of length <paramref name="length"/> . </param>
	/// <param name="length"> The length of the side of the square. </param>
	/// <param name="point"> The location to interpolate at. </param>
	/// <returns> The height at <paramref name="point"/> . </returns>
	private static float SampleGrid(float[] array, int length, Point22 point)
	{
		int maxIndex = length - 1;
		// Heights are row-major with X as the column. A coordinate at or past the last index reads
		// the edge sample.
		int col = Math.Min(length - 1, (int)point.X);
		int row = Math.Min(maxIndex, (int)point.Y);

		var colPlusOne = Math.Min(maxIndex, col + 1);
		var rowPlusOne = Math.Min(maxIndex, row + 1);

		var heightA = array[row * length + col];
		var heightB = array[row * length + colPlusOne];
		var heightC = array[rowPlusOne * length + col];
		var heightD = array[rowPlusOne * length + colPlusOne];

		var deltaX = point.X - col;
		var oneMinusX = 1 - deltaX;
		var deltaY = point.Y - row;
		var oneMinusY = 1 - deltaY;

		// The four weights always sum to 1, so a flat grid returns its own height.
		var cPlusX = (deltaY * oneMinusX);
		var cPlusY = (deltaY * deltaX);
		var dPlusX = (oneMinusY * oneMinusX);
		var dPlusY = (oneMinusY * deltaX);

		var height = (heightA * dPlusX
							  + heightB * dPlusY
							  + heightC * cPlusX
							  + heightD * cPlusY);

		return height;
	}
}
