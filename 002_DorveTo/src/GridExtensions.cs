using System;

internal static class GridExtensions
{
	/// <summary>
	/// Gets an interpolated value from any point within the grid.
	/// Checks if any of the sample points are nodata values and returns the nodata value if it is.
	/// </summary>
	public static double Interpolate(this ElevationGrid data, double x, double y)
	{
		var maxDimension = data.GetRowCount();
		var precisemeasurementX = TileGridMath.LongitudeToColumn(data.Bounds(), maxDimension, x);
		// Casting truncates toward zero, so for negative positions this rounds up rather than
		// down.
		var flooredX = (int) precisemeasurementX;
		var precisemeasurementY = TileGridMath.LatitudeToRow(data.Bounds(), maxDimension, y);
		var flooredY = (int) precisemeasurementY;

		// Requests a 2x2 block starting at the floored cell; indices beyond the edge are clamped
		// to the last row or column.
		var samples = data.GetPseudoPollingMatrixFor(flooredX, flooredY, 2, 2);

		// Any nodata corner makes the whole result nodata instead of mixing it into the average.
		if (ContainsValue(samples, data.NodataValue()))
		{
			return data.NodataValue();
		}

		var tx = precisemeasurementX - flooredX;
		var dtx = 1 - tx;
		var ty = precisemeasurementY - flooredY;
		var dty = 1 - ty;

		// Bilinear weights: the first row lies at flooredY, the first column at flooredX.
		var sum1 = dty * dtx;
		var sum2 = dty * tx;
		var sum3 = ty * dtx;
		var sum4 = ty * tx;

		var weights = new double[,]
		{
			{ sum1, sum2 },
			{ sum3, sum4 }
		};

		return ApplyWeights(samples, weights);
	}

	/// <summary>
	/// Returns the matrix value at the specified x and y coordinates, or the replacement value if the coordinate contains the NODATA value.
	/// </summary>
	/// <param name="data"> The grid containing the values of the heightmap. </param>
	/// <param name="x"> The x coordinate of the matrix. </param>
	/// <param name="y"> The y coordinate of the matrix. </param>
	/// <returns> The value within the matrix at the defined x and y locations. </returns>
	public static float ValueAt(this ElevationGrid data, int x, int y)
	{
		var value = data.Matrix()[x, y];

		// Nodata is replaced here, whereas Interpolate returns it unchanged.
		if (value == data.NodataValue())
		{
			value = data.NotAssignedSurface();
		}

		return value;
	}

	public static Point2D ToGridPoint(this ElevationGrid data, double x, double y)
	{
		// The row position is derived from y and the column position from x, and both use the
		// column count.
		return new Point2D(data.SampleRow(y), data.SampleColumn(x));
	}

	public static double SampleRow(this ElevationGrid data, double value)
	{
		return TileGridMath.ColumnToLongitude(data.Bounds(), data.GetColumnCount(), value);
	}

	public static double SampleColumn(this ElevationGrid data, double value)
	{
		return TileGridMath.RowToLatitude(data.Bounds(), data.GetColumnCount(), value);
	}

	public static int GetRowCount(this ElevationGrid data)
	{
		return data.Matrix().GetLength(0);
	}

	/// <summary>
	/// Returns dimension 0, the same value as GetRowCount.
	/// </summary>
	public static int GetRowLength(this ElevationGrid data)
	{
		return data.Matrix().GetLength(0);
	}

	public static int GetColumnCount(this ElevationGrid data)
	{
		return data.Matrix().GetLength(1);
	}

	public static double GetCellSize(this ElevationGrid data)
	{
		var rowCount = data.GetRowCount();
		// Width divided by intervals, not cells: 101 rows over width 100 gives 1. A single row
		// divides by zero.
		return data.Bounds().GetWidth() / (rowCount - 1);
	}

	private static float[,] GetPseudoPollingMatrixFor(this ElevationGrid data, int x, int y, int width, int height)
	{
		var samples = new float[height, width];
		var rowCount = data.Matrix().GetLength(0);
		var columnCount = data.Matrix().GetLength(1);
		var maxColumn = columnCount - 1;
		var maxRow = rowCount - 1;

		for (var row = 0; row < height; row++)
		{
			for (var column = 0; column < width; column++)
			{
				var sampleX = column + x;
				var sampleY = row + y;
				// Clamping keeps indices in range for in-grid points, so the catch below mainly
				// covers an empty matrix.
				sampleX = Math.Max(0, Math.Min(sampleX, maxColumn));
				sampleY = Math.Max(0, Math.Min(sampleY, maxRow));

				try
				{
					samples[row, column] = data.Matrix()[sampleY, sampleX];
				}
				catch (IndexOutOfRangeException)
				{
					// Rethrows with the clamped indices and the grid size in the message.
					throw new IndexOutOfRangeException(string.Format(StringResolver.ResolveString(-1973136665), sampleX, sampleY, columnCount, rowCount));
				}
			}
		}

		return samples;
	}

	private static bool ContainsValue(float[,] samples, float value)
	{
		var upperRow = samples.GetUpperBound(0);
		var upperColumn = samples.GetUpperBound(1);

		for (var row = samples.GetLowerBound(0); row <= upperRow; row++)
		{
			for (var column = samples.GetLowerBound(1); column <= upperColumn; column++)
			{
				// Exact float equality; a NaN nodata value never matches.
				if (samples[row, column] == value)
				{
					return true;
				}
			}
		}

		return false;
	}

	private static double ApplyWeights(float[,] samples, double[,] weights)
	{
		var sum = 0d;

		for (var row = 0; row < samples.GetLength(0); row++)
		{
			for (var column = 0; column < samples.GetLength(1); column++)
			{
				sum += samples[row, column] * weights[row, column];
			}
		}

		return sum;
	}
}
