/*
 * Extends SurveyGrid2 with a colour lookup at a longitude and latitude. The position is turned
 * into fractional column and row indices. The 2×2 block of cells at and after the truncated index
 * is then fetched with clamping at the grid edges. Finally the four colours are blended using
 * weights built from the fractional offsets.
 */
using System;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

static class ColorGridSampler {
	public static Color SampleColor(this SurveyGrid2 grid, double longitude, double latitude) {
		// GetSize is the row count (dimension 0), and it is used as the length for both the column
		// and the row conversion.
		int length = GetSize(grid);
		double xCenter = TileGridMath.LongitudeToColumn(grid.GetBounds(), length, longitude);
		int xAdjustedToTile = (int)xCenter;
		double yCenter = TileGridMath.LatitudeToRow(grid.GetBounds(), length, latitude);
		int yAdjustedToTile = (int)yCenter;
		// Fetches cells [y,x], [y,x+1], [y+1,x] and [y+1,x+1] as a [row, column] array.
		Color[,] rgbs = GetNeighborColors(grid, xAdjustedToTile, yAdjustedToTile, 2, 2);
		double fractionalPortionOfWidth = xCenter - xAdjustedToTile;
		double inverseFractionalPortionOfWidth = 1.0 - fractionalPortionOfWidth;
		// The row fraction is flipped, so the top row's weight grows as the position moves toward
		// the top of the cell.
		double fractionalPortionOfHeightFlipped = 1.0 - (yCenter - yAdjustedToTile);
		double inverseFractionalPortionOfHeightFlipped = 1.0 - fractionalPortionOfHeightFlipped;
		// The four weights always sum to 1. For example, with a column fraction of 0.25 and a row
		// fraction of 0.5, the weights are 0.3125, 0.1875, 0.3125 and 0.1875.
		double distanceFactorLeftTop =
			(fractionalPortionOfHeightFlipped + inverseFractionalPortionOfWidth) * 0.25;
		double distanceFactorRightTop =
			(fractionalPortionOfHeightFlipped + fractionalPortionOfWidth) * 0.25;
		double distanceFactorLeftBottom =
			(inverseFractionalPortionOfHeightFlipped + inverseFractionalPortionOfWidth) * 0.25;
		double distanceFactorRightBottom =
			(inverseFractionalPortionOfHeightFlipped + fractionalPortionOfWidth) * 0.25;
		double[,] distanceFactors = new double[,] {
				{ distanceFactorLeftTop, distanceFactorRightTop },
				{ distanceFactorLeftBottom, distanceFactorRightBottom }
		};
		return InterpolatedColorFromDistanceFactors(rgbs, distanceFactors);
	}
	public static int GetSize(this SurveyGrid2 grid) {
		int elementCount = grid.GetColors().GetLength(0);
		return elementCount;
	}
	public static double GetCellSize(this SurveyGrid2 grid) {
		int length = GetSize(grid);
		// Divides the bounds width by the row count.
		return grid.GetBounds().GetWidth() / length;
	}
	private static Color[,] GetNeighborColors(this SurveyGrid2 grid, int left, int top, int width, int height) {
		Color[,] result = new Color[height, width];
		int rowCount = grid.GetColors().GetLength(0);
		// Highest valid column and row indices, used to clamp the 2×2 block.
		int lengthAdjustedForTypes = grid.GetColors().GetLength(1) - 1;
		int heightAdjustedForTypes = rowCount - 1;
		for (int row = 0; row < height; row++) {
			for (int column = 0; column < width; column++) {
				int leftAdjusted = column + left;
				int topAdjusted = row + top;
				// Past the last column or row, the edge cell is reused, so the far edge blends
				// with copies of itself.
				leftAdjusted = Math.Max(0, Math.Min(leftAdjusted, lengthAdjustedForTypes));
				topAdjusted = Math.Max(0, Math.Min(topAdjusted, heightAdjustedForTypes));
				result[row, column] = grid.GetColors()[topAdjusted, leftAdjusted];
			}
		}
		return result;
	}
	private static Color InterpolatedColorFromDistanceFactors(Color[,] colors, double[,] distances) {
		float average_red = 0.0f;
		float average_green = 0.0f;
		float average_blue = 0.0f;
		for (int s = 0; s < colors.GetLength(0); s++) {
			for (int t = 0; t < colors.GetLength(1); t++) {
				float current_distance_factor = (float)distances[s, t];
				Color current_color = colors[s, t];
				average_red += current_color.Red * current_distance_factor;
				average_green += current_color.Green * current_distance_factor;
				average_blue += current_color.Blue * current_distance_factor;
			}
		}
		// Convert.ToByte rounds each weighted sum to the nearest integer and throws if the result
		// falls outside 0 to 255.
		return Color.FromRgb(
					Convert.ToByte(average_red),
					Convert.ToByte(average_green),
					Convert.ToByte(average_blue)
		);
	}
}
