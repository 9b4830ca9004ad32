using System;
using DorveTo.Core.Common.Toolkit.Color;

internal partial class RasterColorReader : RasterDatasetBase, IRasterSource, IPropertyBag, IDisposable
{
	private static bool initialized;

	Color[,] IRasterSource.ReadPixels(Rectangle2 a, int b, int c)
	{
		return btyd(a, b, c);
	}

	private Color[,] DecodeColors(byte[] a, int b, int c)
	{
		int width = b;
		// Input is planar: all red bytes, then all green, then all blue, each width*c long.
		int planeSize = width * c;
		Color[,] array = new Color[c, width];
		int startColumn = 0;
		int columnStep = 1;
		// Rows are filled bottom-up, so the first input row lands in the last array row.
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

	private static Color[,] PlaceInFrame(Color[,] a, int b, int c, int d, int e)
	{
		if (a.GetLength(0) == d && a.GetLength(1) == e)
		{
			return a;
		}
		// Cells not covered by the source stay fully transparent black.
		Color[,] array = GridCache.CreateColorGrid(Color.FromArgb(0, 0, 0, 0), d, e);
		for (int i = 0; i < a.GetLength(0); i++)
		{
			for (int j = 0; j < a.GetLength(1); j++)
			{
				// b and c are column and row offsets of the source inside the d-by-e frame; the
				// source must fit or this throws.
				array[c + i, b + j] = a[i, j];
			}
		}
		return array;
	}

	private string GetFirstMetadataValue()
	{
		return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.bcku);
	}

	private string GetSecondMetadataValue()
	{
		return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.bckt);
	}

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
