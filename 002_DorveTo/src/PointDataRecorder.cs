/*
 * Buffers points delivered through IColorSurface.FillRegion into temporary files, then reads them
 * back into height and colour grids for a tile. Each point inside the filter rectangle becomes
 * three doubles. When colour and vigor paths are given, matching RGB bytes and a one-byte flag go
 * into parallel lists, and FlushData appends all buffers to their streams. Close flushes the
 * remainder and closes the streams once; both ComputeBuffers and Invalidate call it, so FillRegion
 * must not run afterwards. Dispose closes the streams and deletes the files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorveTo.Core.Common.Domain.MeasurementSystem;

using MeasurementSystemHelper = DorveTo.Core.Common.Facade.MeasurementSystemHelper;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

internal sealed class PointDataRecorder : IColorSurface, IDisposable
{
	private readonly string terrainPath;
	private readonly string colorPath;
	private readonly string vigorPath;
	private readonly LengthUnit lengthUnit;
	private readonly bool hasColorData;
	private readonly bool hasVigorData;
	private readonly FileStream fileStreamOutputX;
	private readonly FileStream fileStreamOutputC;
	private readonly FileStream fileStreamOutputV;
	/// <summary>
	/// Point p starts at index 3p in xData and in colorData, and sits at index p in vigorData.
	/// These stay aligned because every point writes to all active lists together.
	/// </summary>
	private List<double> xData;
	private List<byte> colorData;
	private List<byte> vigorData;

	private bool isOpen;
	private readonly double cellSize;
	private readonly int width;
	private readonly int height;
	private readonly int stride;
	private readonly int channels;
	private readonly Rectangle2 grid;
	private readonly double scale;
	private readonly int cellCount;
	private readonly Rectangle2 filter;

	public PointDataRecorder(string terrainPath, string colorPath, string vigorPath, int width, int height,
		int stride, int channels, Rectangle2 grid, int cellCount, Rectangle2 filter, LengthUnit lengthUnit)
	{
		this.width = width;
		this.height = height;
		this.stride = stride;
		this.channels = channels;
		this.terrainPath = terrainPath;
		this.colorPath = colorPath;
		this.vigorPath = vigorPath;
		this.lengthUnit = lengthUnit;
		this.hasColorData = !string.IsNullOrEmpty(colorPath);
		this.hasVigorData = !string.IsNullOrEmpty(vigorPath);
		this.grid = grid;
		this.cellCount = cellCount;
		this.filter = filter;
		// For example, a grid 100 wide with stride 50 gives cells 2 wide. With cellCount 3, scale
		// is then 6, the width of the padding ring.
		cellSize = GetGrid().GetWidth() / stride;
		scale = GetCellSize() * GetCellCount();
		xData = new List<double>();
		colorData = new List<byte>();
		vigorData = new List<byte>();
		// FileMode.Create truncates any existing file, so every recorder starts with empty files.
		// The streams stay open until Close or Dispose.
		fileStreamOutputX = new FileStream(terrainPath, FileMode.Create);
		fileStreamOutputC = hasColorData ? new FileStream(colorPath, FileMode.Create) : null;
		fileStreamOutputV = hasVigorData ? new FileStream(vigorPath, FileMode.Create) : null;
		isOpen = true;
	}

	public double GetCellSize()
	{
		return cellSize;
	}

	public int GetWidth()
	{
		return width;
	}

	public int GetHeight()
	{
		return height;
	}

	public int GetStride()
	{
		return stride;
	}

	public int GetChannels()
	{
		return channels;
	}

	public Rectangle2 GetGrid()
	{
		return grid;
	}

	public double GetScale()
	{
		return scale;
	}

	public int GetCellCount()
	{
		return cellCount;
	}

	public Rectangle2 GetFilter()
	{
		return filter;
	}

	void IColorSurface.FillRegion(Point2D point, float footprintRadius, Color color, bool noiseFilterFired)
	{
		// Points outside the filter are dropped from every stream, which keeps the streams
		// aligned.
		if (GeometryExtensions.ContainsPoint(GetFilter(), point))
		{
			xData.Add(point.X);
			xData.Add(point.Y);
			xData.Add(footprintRadius);

			if (hasColorData)
			{
				colorData.Add(color.Red);
				colorData.Add(color.Green);
				colorData.Add(color.Blue);
				if (hasVigorData)
				{
					// The vigor flag is recorded only when colour is recorded too. Vigor data
					// without colour data stays empty.
					vigorData.Add(noiseFilterFired ? (byte)1 : (byte)0);
				}
			}

			// The threshold counts doubles, not points. After 1000 points the count is 3000; the
			// 1001st point makes it 3003 and triggers a flush.
			if (xData.Count > 3000)
			{
				FlushData();
			}
		}
	}

	void IColorSurface.Invalidate()
	{
		// Only flushes and closes the streams. The files stay on disk until Dispose.
		Close();
	}

	/// <summary>
	/// Reads the recorded points back into the tile's grid, GetChannels() rows (bottom row first)
	/// by GetStride() columns, padded by GetCellCount() cells on each side while filtering: each
	/// cell takes its lowest height and the colour of its last point; height spikes are removed,
	/// then both grids take the median of a window reaching GetCellCount() cells, so the padding
	/// gives the edge cells the same window as the inner ones. Points flagged for the secondary
	/// grid stay out of the heights. An empty cell is NaN in the heights and transparent in the
	/// colours. A grid not asked for, or with no colour file, is null.
	/// </summary>
	(float[,], Color[,]) IColorSurface.ComputeBuffers(bool heights, bool colors, bool normalize)
	{
		// Close runs first so buffered points reach the files before they are read. If the streams
		// are already closed, it does nothing.
		Close();
		var positions = BytesToDoubles(File.ReadAllBytes(terrainPath));
		var pointColors = hasColorData ? File.ReadAllBytes(colorPath) : null;
		var flags = hasVigorData ? File.ReadAllBytes(vigorPath) : null;

		var pad = GetCellCount();
		// For example, 100 channels, stride 200 and cellCount 3 give a 106 by 206 padded array.
		var rows = GetChannels() + 2 * pad;
		var columns = GetStride() + 2 * pad;
		var cellWidth = GetCellSize();
		var cellHeight = GetGrid().GetHeight() / GetChannels();
		var z = new float?[rows, columns];
		var c = new Color?[rows, columns];
		// The loop stops before an incomplete trailing triple. The third double of each triple is
		// read as the height.
		for (var i = 0; i + 2 < positions.Length; i += 3)
		{
			var point = i / 3;
			// For example, with minY 0, cellHeight 0.5 and Y 1.2: floor(2.4) is 2, plus a pad of 3
			// gives row 5. Points up to pad cells outside the grid land in the padding; any
			// further out are skipped.
			var row = (int)Math.Floor((positions[i + 1] - GetGrid().GetMinY()) / cellHeight) + pad;
			var column = (int)Math.Floor((positions[i] - GetGrid().GetMinX()) / cellWidth) + pad;
			if (row < 0 || row >= rows || column < 0 || column >= columns)
			{
				continue;
			}

			// The flag is indexed by point number. A point with no flag byte counts as not
			// secondary.
			var secondary = flags != null && point < flags.Length && flags[point] != 0;
			// Keeps the lowest height per cell. Secondary points are left out of the heights but
			// still set the colour.
			if (!secondary && (z[row, column] == null || positions[i + 2] < z[row, column]))
			{
				z[row, column] = (float)positions[i + 2];
			}

			// Later points overwrite earlier ones, so the last point in a cell gives its colour.
			if (pointColors != null && 3 * point + 2 < pointColors.Length)
			{
				c[row, column] = Color.FromRgb(pointColors[3 * point], pointColors[3 * point + 1], pointColors[3 * point + 2]);
			}
		}

		float[,] heightGrid = null;
		if (heights)
		{
			// Spike removal works in place on the whole padded array before any median is taken.
			SmoothingFilter(z, cellWidth, lengthUnit);
			heightGrid = new float[GetChannels(), GetStride()];
			for (var row = 0; row < GetChannels(); row++)
			{
				for (var column = 0; column < GetStride(); column++)
				{
					// The window is centred on the shifted index and reaches pad cells each way. A
					// window with no heights gives NaN.
					heightGrid[row, column] = GetMedianOfPixels(z, v => v, row + pad, column + pad, pad) ?? float.NaN;
				}
			}
		}

		Color[,] colorGrid = null;
		// Asking for colours returns null when no colour file was recorded.
		if (colors && pointColors != null)
		{
			colorGrid = new Color[GetChannels(), GetStride()];
			for (var row = 0; row < GetChannels(); row++)
			{
				for (var column = 0; column < GetStride(); column++)
				{
					// Colours are ranked by GrayScale. A window with no colours gives transparent
					// black.
					colorGrid[row, column] = GetMedianOfPixels(c, v => v?.GrayScale, row + pad, column + pad, pad) ?? Color.FromArgb(0, 0, 0, 0);
				}
			}
		}

		return (heightGrid, colorGrid);
	}

	#region Filtering (Smoothing)

	private static void SmoothingFilter(float?[,] z, double offset, LengthUnit lengthUnit)
	{
		// Converts the cell width to metres. gridSize is the number of cells spanning 0.3 m; for
		// example, 0.15 m cells give 2. Cells wider than 0.3 m give 0, so each cell is compared
		// only with itself and is never removed.
		double unit = MeasurementSystemHelper.ConvertTo(lengthUnit, LengthUnit.Meter, offset);
		int gridSize = Math.Max(0, (int)(0.3D / unit));
		// The tolerance is 0.5 m converted into the length unit. For degrees, 0.5 is used as
		// given.
		double tolerance = lengthUnit == LengthUnit.Degree ? 0.5D
			: MeasurementSystemHelper.ConvertTo(LengthUnit.Meter, lengthUnit,
			0.5D);
		int x1 = z.GetLength(0); //H
		int y1 = z.GetLength(1); //W

		for (int x = 0; x < x1; x++)
		{
			for (int y = 0; y < y1; y++)
			{
				float? heightToCompare = z[x, y];

				if (heightToCompare == null)
				{
					continue;
				}

				double? maxHeight = GetMinimumHeightAround(z, x, y, gridSize, tolerance);
				if (maxHeight == null)
				{
					continue;
				}

				// For example, with a lowest neighbour of 10.0 and a tolerance of 0.5, a cell at
				// 10.6 is cleared and one at 10.4 is kept. Clearing is in place, row by row, so a
				// cleared cell no longer counts as a neighbour for cells visited after it.
				if (heightToCompare > maxHeight.Value)
				{
					z[x, y] = null;
				}
			}
		}
	}

	private static double? GetMinimumHeightAround(float?[,] z, int x, int y, int gridSize, double tolerance)
	{
		// The window is clipped at the array edges, so border cells have fewer neighbours.
		int fromX = Math.Max(0, x - gridSize);
		int fromY = Math.Max(0, y - gridSize);
		int toX = Math.Min(z.GetLength(0) - 1, x + gridSize);
		int toY = Math.Min(z.GetLength(1) - 1, y + gridSize);

		/*
		 * Get the lowest non-null point in the area 
		 */
		double min = double.MaxValue;

		for (int i = fromX; i <= toX; i++)
		{
			for (int j = fromY; j <= toY; j++)
			{
				float? d = z[i, j];
				if (d == null)
				{
					continue;
				}

				double point = d.Value;
				if (point < min)
				{
					min = point;
				}
			}
		}

		// SmoothingFilter only asks about non-null cells, so the window always holds at least that
		// cell and the null branch is not reached from there.
		return min == double.MaxValue ? (double?)null : (min + tolerance);
	}
	#endregion

	#region Median

	private static T? GetMedianOfPixels<T>(T?[,] z, Func<T?, float?> toFloat, int x, int y, int gridSize)
		where T : struct
	{
		// Same edge clipping as GetMinimumHeightAround.
		int fromX = Math.Max(0, x - gridSize);
		int fromY = Math.Max(0, y - gridSize);
		int toX = Math.Min(z.GetLength(0) - 1, x + gridSize);
		int toY = Math.Min(z.GetLength(1) - 1, y + gridSize);

		// Get the pixels in the area
		List<T> areaPixels = new List<T>();
		for (int i = fromX; i <= toX; i++)
		{
			for (int j = fromY; j <= toY; j++)
			{
				T? pixel = z[i, j];
				if (pixel != null)
				{
					areaPixels.Add(pixel.Value);
				}
			}
		}

		if (areaPixels.Count > 0)
		{
			// Compare function for T
			int Compare(T a, T b)
			{
				float? aVal = toFloat(a);
				float? bVal = toFloat(b);

				// A null key compares as equal to anything.
				if (aVal < bVal && aVal != null && bVal != null)
					return -1;
				else if (aVal > bVal && aVal != null && bVal != null)
					return 1;

				return 0;
			}

			// Sort using compare function
			areaPixels.Sort(Compare);

			// Return median pixel
			int count = areaPixels.Count;
			// With an even count this picks the upper middle value; for example, 4 values give
			// index 2. There is no averaging, so the result is always a real cell value.
			return areaPixels[count / 2];
		}
		else
		{
			// If count = 0, then return null
			// for z[i, j] pixel to become null
			return null;
		}
	}
	#endregion Median

	void IDisposable.Dispose()
	{
		// Dispose does not flush, so points still buffered are lost. A FileStream that Close
		// already closed can be closed again.
		fileStreamOutputX.Close();
		File.Delete(terrainPath);
		if (hasColorData)
		{
			// close and delete the color file
			fileStreamOutputC.Close();
			File.Delete(colorPath);
		}
		if (hasVigorData)
		{
			// close and delete the vigor file
			fileStreamOutputV.Close();
			File.Delete(vigorPath);
		}
	}

	private static byte[] DoublesToBytes(double[] x)
	{
		byte[] byteData = new byte[x.Length * 8];
		// BlockCopy copies the raw bytes in machine byte order, 8 per double; BytesToDoubles
		// reverses it.
		Buffer.BlockCopy(x, 0, byteData, 0, byteData.Length);
		return byteData;
	}

	/**
	 * Reads a byte array and parses it into 
	 * an array of double data.
	 */
	private static double[] BytesToDoubles(byte[] byteData)
	{
		double[] z = new double[byteData.Length / 8];
		Buffer.BlockCopy(byteData, 0, z, 0, byteData.Length);
		return z;
	}

	private void Close()
	{
		if (isOpen)
		{
			FlushData();
			fileStreamOutputX.Close();
			if (hasColorData)
			{
				fileStreamOutputC.Close();
				// The vigor stream is closed only alongside the colour stream, matching how
				// FlushData writes it.
				if (hasVigorData)
				{
					fileStreamOutputV.Close();
				}
			}
			isOpen = false;
		}
	}

	private void FlushData()
	{
		byte[] byteData = DoublesToBytes(xData.ToArray());
		fileStreamOutputX.Write(byteData, 0, byteData.Length);
		// All buffers are written and cleared in one pass, so each file grows by the same number
		// of points.
		xData.Clear();
		if (hasColorData)
		{
			var c = colorData.ToArray();
			fileStreamOutputC.Write(c, 0, c.Length);
			colorData.Clear();

			if (hasVigorData)
			{
				var v = vigorData.ToArray();
				fileStreamOutputV.Write(v, 0, v.Length);
				vigorData.Clear();
			}
		}
	}
}
