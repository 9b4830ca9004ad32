/*
 * Reads a region of a GDAL raster's first three bands as a grid of colours. ReadPixels takes the
 * dataset extent, asks ReadWindow through CallWithRetry for the covered part of the raster,
 * decodes the band planes into Color values, and places them at their offset inside a transparent
 * frame of the requested size. The public constructor opens the dataset read-only; the protected
 * one lets a subclass choose the access mode.
 */
using System;
using DorveTo.Core.Common.Toolkit.Color;

internal partial class RasterColorReader : RasterDatasetBase, IRasterSource, IPropertyBag, IDisposable
{
	private static bool initialized;

	public RasterColorReader(string path, DedicatedThreadScheduler scheduler) : base(path, OSGeo.GDAL.Access.GA_ReadOnly, scheduler)
	{
	}

	protected RasterColorReader(string path, OSGeo.GDAL.Access access, DedicatedThreadScheduler scheduler) : base(path, access, scheduler)
	{
	}

	Color[,] IRasterSource.ReadPixels(Rectangle2 a, int b, int c)
	{
		return ReadPixels(a, b, c);
	}

	/// <summary>
	/// The raster's band count: one for a grid of values, three for a colour image.
	/// </summary>
	int IRasterSource.GetPixelCount()
	{
		return CallWithRetry(() => GetDataset().RasterCount, true, nameof(IRasterSource.GetPixelCount));
	}

	/// <summary>
	/// Reads the region into a c by b grid of colours, its first row at the region's minimum Y; cells
	/// outside the raster stay transparent.
	/// </summary>
	private Color[,] ReadPixels(Rectangle2 a, int b, int c)
	{
		// The extent is fetched once, outside the retried call, and passed into ReadWindow.
		Rectangle2 extent = GetCachedExtent(string.Empty);
		DecodedWindow window = CallWithRetry(() => ReadWindow(a, b, c, extent), true, nameof(IRasterSource.ReadPixels));
		if (window == null)
		{
			// When the region misses the raster, the result is a fully transparent grid of the
			// requested size.
			return GridCache.CreateColorGrid(Color.FromArgb(0, 0, 0, 0), c, b);
		}
		Color[,] colors = DecodeColors(window.GetPixels(), window.GetWidth(), window.GetHeight());
		return PlaceInFrame(colors, window.GetOffsetX(), window.GetOffsetY(), c, b);
	}

	/// <summary>
	/// The red, green and blue bands of the part of the raster that the region covers, one plane
	/// after the other, at the region's resolution; null when the region misses the raster.
	/// </summary>
	private DecodedWindow ReadWindow(Rectangle2 region, int width, int height, Rectangle2 extent)
	{
		OSGeo.GDAL.Dataset dataset = GetDataset();
		ComputeWindowForward(region.GetMinX(), region.GetMaxX(), width, extent.GetMinX(), extent.GetMaxX(), dataset.RasterXSize, out int xOff, out int xSize, out int startX, out int numX, out double dfXOff, out double dfXSize);
		// Y uses the reverse mapping because raster rows count down from the top of the extent,
		// while the result's rows count up from the region's minimum Y.
		ComputeWindowReverse(region.GetMinY(), region.GetMaxY(), height, extent.GetMinY(), extent.GetMaxY(), dataset.RasterYSize, out int yOff, out int ySize, out int startY, out int numY, out double dfYOff, out double dfYSize);
		if (numX == 0 || numY == 0)
		{
			return null;
		}
		// Three bytes per cell, one per band, stored as three planes of numX*numY bytes each.
		byte[] pixels = new byte[numX * numY * 3];
		// The floating-point window lets GDAL read a sub-pixel source area and resample it
		// bilinearly to the output size.
		OSGeo.GDAL.RasterIOExtraArg extraArgs = new OSGeo.GDAL.RasterIOExtraArg
		{
			nVersion = 1,
			eResampleAlg = OSGeo.GDAL.RIOResampleAlg.GRIORA_Bilinear,
			dfXOff = dfXOff,
			dfYOff = dfYOff,
			dfXSize = dfXSize,
			dfYSize = dfYSize,
			bFloatingPointWindowValidity = 1
		};
		// Spacings of 0 let GDAL use its packed default layout, band after band, which is what
		// DecodeColors expects.
		dataset.ReadRaster(xOff, yOff, xSize, ySize, pixels, numX, numY, 3, new[] { 1, 2, 3 }, 0, 0, 0, extraArgs);
		return new DecodedWindow(pixels, numX, numY, startX, startY);
	}

	/// <summary>
	/// For each cell, red is at index, green one plane later and blue two planes later. Example:
	/// width 2 and height 2 give planeSize 4; bytes 0 and 1 fill the bottom array row, and bytes 2
	/// and 3 fill row 0.
	/// </summary>
	private Color[,] DecodeColors(byte[] a, int b, int c)
	{
		int width = b;
		int planeSize = width * c;
		Color[,] array = new Color[c, width];
		int startColumn = 0;
		int columnStep = 1;
		// The buffer's first row is the raster's top, so it goes to the last array row and row 0
		// ends up at the minimum Y.
		int startRow = c - 1;
		int rowStep = -1;
		Func<int, bool> isBelowWidth = (int x) => x < width;
		Func<int, bool> isNonNegative = (int x) => x >= 0;
		int index = 0;
		int row = startRow;
		while (isNonNegative(row))
		{
			int column = startColumn;
			while (isBelowWidth(column))
			{
				byte r = a[index];
				byte g = a[index + planeSize];
				byte b2 = a[index + 2 * planeSize];
				Color color = Color.FromRgb(r, g, b2);
				index++;
				array[row, column] = color;
				column += columnStep;
			}
			row += rowStep;
		}
		return array;
	}

	/// <summary>
	/// a is rows by columns; b and c are its column and row offsets, d and e the frame's rows and
	/// columns. Example: offsets b=1 and c=2 put a[0,0] at frame[2,1].
	/// </summary>
	private static Color[,] PlaceInFrame(Color[,] a, int b, int c, int d, int e)
	{
		// A window that already fills the frame is returned as it is, without copying.
		if (a.GetLength(0) == d && a.GetLength(1) == e)
		{
			return a;
		}
		Color[,] array = GridCache.CreateColorGrid(Color.FromArgb(0, 0, 0, 0), d, e);
		for (int i = 0; i < a.GetLength(0); i++)
		{
			for (int j = 0; j < a.GetLength(1); j++)
			{
				array[c + i, b + j] = a[i, j];
			}
		}
		return array;
	}

	private string GetFirstMetadataValue()
	{
		return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.Units);
	}

	private string GetSecondMetadataValue()
	{
		return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.Projection);
	}

	/// <summary>
	/// Holds the band-plane buffer, its size in cells, and the column and row offsets at which it
	/// sits in the requested frame.
	/// </summary>
	private sealed class DecodedWindow
	{
		private readonly byte[] pixels;

		private readonly int width;

		private readonly int height;

		private readonly int offsetX;

		private readonly int offsetY;

		public DecodedWindow(byte[] a, int b, int c, int d, int e)
		{
			pixels = a;
			width = b;
			height = c;
			offsetX = d;
			offsetY = e;
		}

		public byte[] GetPixels()
		{
			return pixels;
		}

		public int GetWidth()
		{
			return width;
		}

		public int GetHeight()
		{
			return height;
		}

		public int GetOffsetX()
		{
			return offsetX;
		}

		public int GetOffsetY()
		{
			return offsetY;
		}
	}
}
