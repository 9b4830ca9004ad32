/*
 * Turns a sampled elevation field into contour lines at one level, tile by tile. LoadTilesAsync
 * pads the bounds of the source shape by one cell, asks the renderer for 256×256 sample tiles, and
 * copies each tile's far row and column into the next tile's first row and column so that shared
 * edges match. TraceGrid walks every cell of a tile, asks GetCellSegments for marching-squares
 * segments in unit-cell coordinates, scales them to world space and feeds them to one shared
 * ChainBuilder. The built segments and chains are then clipped against the source shape.
 * LoadContoursAsync optionally applies an offset to the results and merges in the split pieces.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal static class ContourBuilder2
{
	/// <summary>
	/// Cell (i, j) has its bottom-left corner at heights[i, j]: the first index moves along Y and
	/// the second along X. x and y carry the world position of that corner by adding cellSize once
	/// per step.
	/// </summary>
	private static void TraceGrid(ChainBuilder builder, ElevationGrid grid, float level)
	{
		float[,] heights = grid.GetHeights();
		double cellSize = GridExtensions.GetCellSize(grid);
		// Indices of the last cell, not the last sample: a 256-sample axis gives cells 0..254.
		int lastRow = checked(heights.GetLength(0) - 2);
		int lastColumn = checked(heights.GetLength(1) - 2);
		double y = grid.GetBounds().GetMinY();
		for (int i = 0; i <= lastRow; i = checked(i + 1))
		{
			int nextRow = checked(i + 1);
			double x = grid.GetBounds().GetMinX();
			for (int j = 0; j <= lastColumn; j = checked(j + 1))
			{
				int nextColumn = checked(j + 1);
				float bottomLeft = heights[i, j];
				float bottomRight = heights[i, nextColumn];
				float topLeft = heights[nextRow, j];
				float topRight = heights[nextRow, nextColumn];
				foreach (PointPair2 item in ContourBuilder2.GetCellSegments(topLeft, topRight, bottomRight, bottomLeft, level))
				{
					PointPair2 pair = item;
					// A point on the far edge (unit coordinate 1.0) of the last column or row
					// snaps to the exact bound. Repeated additions of cellSize can drift, and the
					// snapped value lets the endpoint meet the neighbouring tile's start
					// coordinate exactly.
					double startX = ((pair.Start.X == 1.0 && j == lastColumn) ? grid.GetBounds().GetMaxX() : (x + pair.Start.X * cellSize));
					double startY = ((pair.Start.Y == 1.0 && i == lastRow) ? grid.GetBounds().GetMaxY() : (y + pair.Start.Y * cellSize));
					double endX = ((pair.End.X == 1.0 && j == lastColumn) ? grid.GetBounds().GetMaxX() : (x + pair.End.X * cellSize));
					double endY = ((pair.End.Y == 1.0 && i == lastRow) ? grid.GetBounds().GetMaxY() : (y + pair.End.Y * cellSize));
					// Segments that collapse to one point after snapping are dropped and never
					// reach the builder.
					if (startX != endX || startY != endY)
					{
						builder.AddSegment(new PointPair2(new Point2D(startX, startY), new Point2D(endX, endY)));
					}
				}
				x += cellSize;
			}
			y += cellSize;
		}
	}

	/// <summary>
	/// Copies values into one row of grid, one entry per column. values must be at least as long as
	/// grid's second dimension, or indexing throws.
	/// </summary>
	private static void SetRow(float[,] grid, float[] values, int row)
	{
		int length = grid.GetLength(1);
		checked
		{
			int last = length - 1;
			for (int i = 0; i <= last; i++)
			{
				grid[row, i] = values[i];
			}
		}
	}

	/// <summary>
	/// Tiles are tileSize = 255 cells wide and are sampled at 256 points, so neighbouring tiles
	/// share one line of samples. Returns the segments left uncut as point lists, and the cut
	/// pieces plus the chains as frame lists.
	/// </summary>
	public static async Task<Tuple<List<ReadOnlyPointList>, List<ReadOnlyFrameList>>> LoadTilesAsync(float level, double cellSize, ReadOnlyPointList source, IMeasurementSource renderer, Func<double, Task> progress)
	{
		Rectangle2 bounds = GeometryExtensions5.ToShape(source);
		// The one-cell margin on each side keeps the source shape strictly inside the sampled
		// area.
		bounds = new Rectangle2(bounds.GetMinX() - cellSize, bounds.GetMinY() - cellSize, bounds.GetMaxX() + cellSize, bounds.GetMaxY() + cellSize);
		ChainBuilder builder = new ChainBuilder();
		double tileSize = cellSize * 255.0;
		double x = bounds.GetMinX();
		// Keyed by a tile's Y origin. Every tile column rebuilds y from GetMinY with the same
		// additions, so the keys repeat exactly from one column to the next.
		Dictionary<double, float[]> columnEdges = new Dictionary<double, float[]>();
		// Example: cellSize 1 gives tileSize 255, so a 600×300 padded area needs 3×2 = 6 tiles and
		// progressStep is 1/6.
		int tileCount = (int)(Math.Ceiling(bounds.GetWidth() / tileSize) * Math.Ceiling(bounds.GetHeight() / tileSize));
		double progressStep = 1.0 / tileCount;
		// Holds the top row (index 255) of the tile just below within the current tile column.
		float[] rowEdge = new float[256];
		bool hasPreviousTile = false;
		int tileIndex = 0;
		while (x < bounds.GetMaxX())
		{
			double y = bounds.GetMinY();
			// The tile below is only in the same column, so the carried row is cleared from use at
			// the start of each column.
			hasPreviousTile = false;
			while (y < bounds.GetMaxY())
			{
				Rectangle2 tileBounds = new Rectangle2(x, y, x + tileSize, y + tileSize);
				ElevationGrid grid = renderer.GetSampleAt(tileBounds, 256);
				// SetRow must run before GetRow, because GetRow overwrites rowEdge with this
				// tile's top row.
				if (hasPreviousTile)
				{
					ContourBuilder2.SetRow(grid.GetHeights(), rowEdge, 0);
				}
				ContourBuilder2.GetRow(grid.GetHeights(), rowEdge, 255);
				hasPreviousTile = true;
				// The first tile column has no left neighbour, so it only creates the buffer.
				// Later columns first copy in the previous column's right edge, and then GetColumn
				// replaces it with this tile's right edge.
				if (columnEdges.ContainsKey(y))
				{
					ContourBuilder2.SetColumn(grid.GetHeights(), columnEdges[y], 0);
				}
				else
				{
					columnEdges.Add(y, new float[256]);
				}
				ContourBuilder2.GetColumn(grid.GetHeights(), columnEdges[y], 255);
				ContourBuilder2.TraceGrid(builder, grid, level);
				y += tileSize;
				// Progress is reported before the index increases: the first report is 0 and each
				// later one is one step higher. No final 1.0 is sent here.
				await progress(progressStep * tileIndex);
				tileIndex++;
			}
			x += tileSize;
		}
		List<ReadOnlyFrameList> frameLists = new List<ReadOnlyFrameList>();
		List<ReadOnlyPointList> pointLists = new List<ReadOnlyPointList>();
		// Each segment is given to GetIntersections. A null result keeps the segment whole as a
		// point list; otherwise the returned pieces go to the frame lists.
		foreach (ReadOnlyPointList segment in builder.GetSegments())
		{
			IList<ReadOnlyFrameList> intersections = GeometryExtensions5.GetIntersections(source, segment);
			if (intersections == null)
			{
				pointLists.Add(segment);
			}
			else
			{
				frameLists.AddRange(intersections);
			}
		}
		// Chains go through Cut in the same way. A null result keeps the chain as it is, and
		// either way the result lands in frameLists.
		foreach (ReadOnlyFrameList chain in builder.GetChains())
		{
			IList<ReadOnlyFrameList> pieces = GeometryExtensions5.Cut(source, chain, false);
			if (pieces == null)
			{
				frameLists.Add(chain);
			}
			else
			{
				frameLists.AddRange(pieces);
			}
		}
		return new Tuple<List<ReadOnlyPointList>, List<ReadOnlyFrameList>>(pointLists, frameLists);
	}

	/// <summary>
	/// Column counterpart of SetRow. values must be at least as long as grid's first dimension.
	/// </summary>
	private static void SetColumn(float[,] grid, float[] values, int column)
	{
		int length = grid.GetLength(0);
		checked
		{
			int last = length - 1;
			for (int i = 0; i <= last; i++)
			{
				grid[i, column] = values[i];
			}
		}
	}

	/// <summary>
	/// Reads one row of grid into values; the reverse of SetRow.
	/// </summary>
	private static void GetRow(float[,] grid, float[] values, int row)
	{
		int length = grid.GetLength(1);
		checked
		{
			int last = length - 1;
			for (int i = 0; i <= last; i++)
			{
				float value = grid[row, i];
				values[i] = value;
			}
		}
	}

	/// <summary>
	/// Reads one column of grid into values; the reverse of SetColumn.
	/// </summary>
	private static void GetColumn(float[,] grid, float[] values, int column)
	{
		int length = grid.GetLength(0);
		checked
		{
			int last = length - 1;
			for (int i = 0; i <= last; i++)
			{
				float value = grid[i, column];
				values[i] = value;
			}
		}
	}

	/// <summary>
	/// Returns the list held in tiles.Item1, changed in place and extended with the split pieces.
	/// </summary>
	public static async Task<List<ReadOnlyPointList>> LoadContoursAsync(float level, double cellSize, double? offset, int? channelIndex, ReadOnlyPointList source, IMeasurementSource renderer, Func<double, Task> progress)
	{
		Tuple<List<ReadOnlyPointList>, List<ReadOnlyFrameList>> tiles = await ContourBuilder2.LoadTilesAsync(level, cellSize, source, renderer, progress);
		List<ReadOnlyPointList> pointLists = tiles.Item1;
		List<ReadOnlyFrameList> frameLists = tiles.Item2;
		// Without an offset, both lists pass through unchanged, and channelIndex goes unused.
		if (offset.HasValue)
		{
			for (int i = 0; i < pointLists.Count; i++)
			{
				pointLists[i] = DelayedOperations.RunWithDelay(pointLists[i], offset.Value, channelIndex);
			}
			for (int j = 0; j < frameLists.Count; j++)
			{
				frameLists[j] = DelayedOperations.ExecuteWithDelay(frameLists[j], offset.Value, channelIndex);
			}
		}
		// Only the frame lists go to Split; the point lists are already final and just receive the
		// split pieces at their end.
		List<ReadOnlyPointList> splitLists = GeometryExtensions5.Split(source, frameLists);
		pointLists.AddRange(splitLists);
		return pointLists;
	}

	/// <summary>
	/// Returns 0 to 2 segments inside a unit cell. x=0 is the left edge, x=1 the right, y=0 the
	/// bottom and y=1 the top. A crossing on an edge is found by linear interpolation (level − a) /
	/// (b − a). Example: bottomLeft 2, topLeft 6 and level 3 give (3 − 2) / (6 − 2) = 0.25 up the
	/// left edge.
	/// </summary>
	private static List<PointPair2> GetCellSegments(double topLeft, double topRight, double bottomRight, double bottomLeft, double level)
	{
		// A corner that equals level exactly is nudged slightly upward, so it counts as above. Any
		// edge that is crossed then has corners with different values, and its interpolation never
		// divides by zero.
		if (topLeft == level)
		{
			topLeft += 9.999999747378752E-05;
		}
		if (topRight == level)
		{
			topRight += 9.999999747378752E-05;
		}
		if (bottomRight == level)
		{
			bottomRight += 9.999999747378752E-05;
		}
		if (bottomLeft == level)
		{
			bottomLeft += 9.999999747378752E-05;
		}
		bool topLeftAbove = topLeft >= level;
		bool topRightAbove = topRight >= level;
		bool bottomLeftAbove = bottomLeft >= level;
		bool bottomRightAbove = bottomRight >= level;
		List<PointPair2> result;
		if (topLeftAbove)
		{
			if (topRightAbove)
			{
				if (bottomRightAbove)
				{
					if (!bottomLeftAbove)
					{
						Point2D start = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
						Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
						result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
					}
					else
					{
						result = new List<PointPair2>();
					}
				}
				else if (bottomLeftAbove)
				{
					Point2D start = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
					result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
				}
				else
				{
					Point2D start = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
					Point2D end = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
				}
			}
			else if (bottomRightAbove)
			{
				if (bottomLeftAbove)
				{
					Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					Point2D end = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
				}
				else if ((topLeft + topRight + bottomLeft + bottomRight) / 4.0 >= level)
				{
					// Saddle with topLeft and bottomRight above. If the cell average is at or
					// above level, the center joins the above corners: one segment cuts off the
					// topRight corner and the other the bottomLeft corner. The else branch
					// isolates the above corners instead.
					Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					Point2D end = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					result = new List<PointPair2>(new PointPair2[2]
					{
						new PointPair2(start, end),
						new PointPair2(new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft)), new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0))
					});
				}
				else
				{
					Point2D firstStart = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
					Point2D firstEnd = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					Point2D secondStart = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
					Point2D secondEnd = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					result = new List<PointPair2>(new PointPair2[2]
					{
						new PointPair2(firstStart, firstEnd),
						new PointPair2(secondStart, secondEnd)
					});
				}
			}
			else if (bottomLeftAbove)
			{
				Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
				Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
				result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
			}
			else
			{
				Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
				Point2D end = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
				result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
			}
		}
		else if (topRightAbove)
		{
			if (bottomRightAbove)
			{
				if (bottomLeftAbove)
				{
					Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					Point2D end = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
					result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
				}
				else
				{
					Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
					result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
				}
			}
			else if (bottomLeftAbove)
			{
				// Opposite saddle. An average below level isolates the above corners topRight and
				// bottomLeft. Otherwise the segments cut off the below corners topLeft and
				// bottomRight.
				if ((topLeft + topRight + bottomLeft + bottomRight) / 4.0 < level)
				{
					Point2D firstStart = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					Point2D firstEnd = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					Point2D secondStart = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
					Point2D secondEnd = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
					result = new List<PointPair2>(new PointPair2[2]
					{
						new PointPair2(firstStart, firstEnd),
						new PointPair2(secondStart, secondEnd)
					});
				}
				else
				{
					Point2D firstStart = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
					Point2D firstEnd = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
					Point2D secondStart = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
					Point2D secondEnd = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
					result = new List<PointPair2>(new PointPair2[2]
					{
						new PointPair2(firstStart, firstEnd),
						new PointPair2(secondStart, secondEnd)
					});
				}
			}
			else
			{
				Point2D start = new Point2D((level - topLeft) / (topRight - topLeft), 1.0);
				Point2D end = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
				result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
			}
		}
		else if (bottomRightAbove)
		{
			if (bottomLeftAbove)
			{
				Point2D start = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
				Point2D end = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
				result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
			}
			else
			{
				Point2D start = new Point2D(1.0, (level - bottomRight) / (topRight - bottomRight));
				Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
				result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
			}
		}
		else if (bottomLeftAbove)
		{
			Point2D start = new Point2D(0.0, (level - bottomLeft) / (topLeft - bottomLeft));
			Point2D end = new Point2D((level - bottomLeft) / (bottomRight - bottomLeft), 0.0);
			result = new List<PointPair2>(new PointPair2[1] { new PointPair2(start, end) });
		}
		else
		{
			// All four corners are below level, so the contour does not cross this cell.
			result = new List<PointPair2>();
		}
		return result;
	}
}
