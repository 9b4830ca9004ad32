/// <summary>
/// Finds low points of a measured surface over a grid that covers the input points, and streams
/// them with progress. GeneratePoints splits a padded bounding box into square cells. For each cell
/// whose 2x2 block lies fully inside the grid, it takes the lowest point among the block's cells,
/// and FindLowestPoint is run once per cell and cached. A new low point is yielded with true.
/// RemoveCloseNeighbors then drops any nearby found points that lose the Z comparison, and each
/// dropped point is yielded with false. One measurement source stays open for the whole
/// enumeration.
/// </summary>
internal sealed class NeighborSearch : IPointGenerator
{
	private readonly IUnitSettings2 unitSettings;

	private readonly IPagedSource pagedSource;

	public NeighborSearch(IUnitSettings2 unitSettings, IPagedSource pagedSource)
	{
		this.unitSettings = unitSettings;
		this.pagedSource = pagedSource;
	}

	System.Collections.Generic.IEnumerable<System.Tuple<Vector32, bool, double>> IPointGenerator.GeneratePoints(ReadOnlyPointList inputPoints, double inputTolerance)
	{
		SpatialBucketIndex bucketIndex = new SpatialBucketIndex(inputPoints);
		DorveTo.Core.Common.Domain.MeasurementSystem.UnitSet unitSet = unitSettings.GetUnitSetOrDefault();
		// Gives 0.01 m in the current length unit, so with metres centimeter is 0.01 and
		// sampleSpacing is 0.08.
		double centimeter = DorveTo.Core.Common.Facade.MeasurementSystemHelper.ConvertTo(DorveTo.Core.Common.Domain.MeasurementSystem.LengthUnit.Meter, unitSet.LengthUnit, 0.01);
		double sampleSpacing = centimeter * 8d;
		// With inputTolerance 10, cellSize is 8, neighborDistance is 1.6 and the margin is 8 on
		// each side of the bounds.
		double cellSize = inputTolerance * 0.8;
		double neighborDistance = cellSize * 0.2;
		Rectangle2 bounds = GeometryExtensions5.ToShape(inputPoints);
		double margin = cellSize * 1d;
		bounds = new Rectangle2(bounds.GetMinX() - margin, bounds.GetMinY() - margin, bounds.GetMaxX() + margin, bounds.GetMaxY() + margin);
		// Null results are cached as well, so a cell with no data is sampled only once even though
		// overlapping blocks visit it up to four times.
		System.Collections.Generic.Dictionary<VersionTriple, System.Nullable<Vector32>> lowestByCell = new System.Collections.Generic.Dictionary<VersionTriple, System.Nullable<Vector32>>();
		System.Collections.Generic.HashSet<VersionTriple> cells = System.Linq.Enumerable.ToHashSet<VersionTriple>((System.Collections.Generic.IEnumerable<VersionTriple>)TileGrid.ToQuadCells(bounds, cellSize));
		System.Collections.Generic.Dictionary<VersionTriple, Vector32> found = new System.Collections.Generic.Dictionary<VersionTriple, Vector32>();
		// The iterator keeps the source open until the caller finishes the enumeration or disposes
		// it.
		using (IMeasurementSource source = pagedSource.GetItemAt(default(System.Nullable<int>), 100))
		{
			double total = cells.Count;
			double processed = 0d;
			foreach (VersionTriple cell in cells)
			{
				processed++;
				// A null block means some cell of the 2x2 block is missing, so cells along the
				// grid's high major and minor edges are skipped.
				System.Collections.Generic.List<VersionTriple> block = GetCellBlock(cells, cell, 2);
				if (block == null)
				{
					continue;
				}
				VersionTriple lowestCell = new VersionTriple(int.MaxValue, int.MaxValue, int.MaxValue);
				System.Nullable<Vector32> lowest = default(System.Nullable<Vector32>);
				foreach (VersionTriple blockCell in block)
				{
					System.Nullable<Vector32> candidate;
					if (lowestByCell.ContainsKey(blockCell))
					{
						candidate = lowestByCell[blockCell];
					}
					else
					{
						candidate = FindLowestPoint(TileGrid.ToBounds2D(blockCell, cellSize), sampleSpacing, centimeter, source);
						lowestByCell.Add(blockCell, candidate);
					}
					// A null first candidate leaves lowest empty, so the next candidate is taken
					// directly. Only a strictly lower Z replaces a value, so on ties the earlier
					// block cell wins.
					if (lowest.HasValue)
					{
						if (candidate.HasValue && candidate.Value.Z < lowest.Value.Z)
						{
							lowest = candidate;
							lowestCell = blockCell;
						}
					}
					else
					{
						lowest = candidate;
						lowestCell = blockCell;
					}
				}
				// Skipped when no block cell has data, when the winning cell already has a point
				// because overlapping blocks found the same low, or when the point fails the
				// bucket index test.
				if (!lowest.HasValue || found.ContainsKey(lowestCell) || !bucketIndex.Contains(GeometryHelper.ToPoint2D(lowest.Value)))
				{
					continue;
				}
				// This is the fraction of cells visited so far, for example 250 of 1000 gives
				// 0.25.
				double progress = processed / total;
				found.Add(lowestCell, lowest.Value);
				yield return new System.Tuple<Vector32, bool, double>(lowest.Value, true, progress);
				foreach (Vector32 neighbor in RemoveCloseNeighbors(found, lowestCell, lowest.Value, neighborDistance))
				{
					yield return new System.Tuple<Vector32, bool, double>(neighbor, false, progress);
				}
			}
		}
	}

	/// <summary>
	/// Checks the 8 cells around center. A neighbor within distance is removed if point is strictly
	/// lower. Otherwise center's own entry is removed and the method returns at once, so the point
	/// the caller has just yielded comes back in the list.
	/// </summary>
	private static System.Collections.Generic.List<Vector32> RemoveCloseNeighbors(System.Collections.Generic.IDictionary<VersionTriple, Vector32> found, VersionTriple center, Vector32 point, double distance)
	{
		System.Collections.Generic.List<Vector32> removed = new System.Collections.Generic.List<Vector32>();
		for (int column = center.GetMajor() - 1; column <= center.GetMajor() + 1; column++)
		{
			for (int row = center.GetMinor() - 1; row <= center.GetMinor() + 1; row++)
			{
				if (column != center.GetMajor() || row != center.GetMinor())
				{
					VersionTriple neighborCell = new VersionTriple(column, row, 0);
					if (found.ContainsKey(neighborCell))
					{
						Vector32 neighbor = found[neighborCell];
						if (GeometryHelper.PlanDistance(neighbor, point) < distance)
						{
							if (point.Z < neighbor.Z)
							{
								removed.Add(found[neighborCell]);
								found.Remove(neighborCell);
							}
							else
							{
								removed.Add(found[center]);
								found.Remove(center);
								return removed;
							}
						}
					}
				}
			}
		}
		return removed;
	}

	/// <summary>
	/// Searches in two passes. A coarse grid spans the cell at sampleSpacing, then a 100-sample
	/// grid spans a 1 m square around the coarse minimum, and the source gives the final coordinate
	/// at the lowest fine sample. The fine window may extend past the cell.
	/// </summary>
	private static System.Nullable<Vector32> FindLowestPoint(Rectangle2 bounds, double sampleSpacing, double centimeter, IMeasurementSource source)
	{
		// The count uses the width only, so an 8 m cell at 0.08 spacing asks for 100 samples.
		int sampleCount = (int)System.Math.Ceiling(bounds.GetWidth() / sampleSpacing);
		System.Nullable<Vector32> coarse = FindLowestSample(source.GetSampleAt(bounds, sampleCount));
		if (!coarse.HasValue)
		{
			return default(System.Nullable<Vector32>);
		}
		double halfSize = centimeter * 50d;
		double minX = coarse.Value.X - halfSize;
		double maxX = coarse.Value.X + halfSize;
		double minY = coarse.Value.Y - halfSize;
		double maxY = coarse.Value.Y + halfSize;
		Rectangle2 window = new Rectangle2(minX, minY, maxX, maxY);
		System.Nullable<Vector32> fine = FindLowestSample(source.GetSampleAt(window, 100));
		if (!fine.HasValue)
		{
			return default(System.Nullable<Vector32>);
		}
		return new System.Nullable<Vector32>(source.GetCoordinateWithValue(GeometryHelper.ToPoint2D(fine.Value)));
	}

	/// <summary>
	/// Scans every node and skips nodata values. It keeps the first strictly lower value, and
	/// returns null when every node is nodata or the grid is empty.
	/// </summary>
	private static System.Nullable<Vector32> FindLowestSample(ElevationGrid grid)
	{
		System.Nullable<Vector32> lowest;
		lowest = default(System.Nullable<Vector32>);
		int columnCount = GridExtensions.GetColumnCount(grid);
		int rowLength = GridExtensions.GetRowLength(grid);
		for (int column = 0; column < columnCount; column++)
		{
			for (int row = 0; row < rowLength; row++)
			{
				float value = grid.Matrix()[row, column];
				if (value != grid.NodataValue())
				{
					double lowestZ = lowest.HasValue ? lowest.GetValueOrDefault().Z : double.MaxValue;
					if (value < lowestZ)
					{
						lowest = new System.Nullable<Vector32>(GeometryHelper.ToVector(GridExtensions.ToGridPoint(grid, row, column), value));
					}
				}
			}
		}
		return lowest;
	}

	/// <summary>
	/// Returns the size-by-size cells that start at origin and grow in both directions, or null as
	/// soon as one of them is missing from cells.
	/// </summary>
	private static System.Collections.Generic.List<VersionTriple> GetCellBlock(System.Collections.Generic.HashSet<VersionTriple> cells, VersionTriple origin, int size)
	{
		System.Collections.Generic.List<VersionTriple> block = new System.Collections.Generic.List<VersionTriple>();
		int columnEnd = origin.GetMajor() + size;
		int rowEnd = origin.GetMinor() + size;
		for (int column = origin.GetMajor(); column < columnEnd; column++)
		{
			for (int row = origin.GetMinor(); row < rowEnd; row++)
			{
				VersionTriple cell = new VersionTriple(column, row, 0);
				if (!cells.Contains(cell))
				{
					return null;
				}
				block.Add(cell);
			}
		}
		return block;
	}
}
