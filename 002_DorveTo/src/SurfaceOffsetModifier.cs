/*
 * Adds a constant offset to the functions of grid cells that lie inside a polygon. It does this
 * each time a ProjectionGrid is passed to Accept. The polygon's bounds are computed once and used
 * to skip grids that don't overlap. A zero offset is skipped as well.
 */
using System;

internal sealed class SurfaceOffsetModifier : IEventSubscriber, IDisposable
{
	private readonly ReadOnlyPointList polygon;
	private readonly float offset;
	private readonly Rectangle2 bounds;

	public SurfaceOffsetModifier(ReadOnlyPointList polygon, float offset)
	{
		this.polygon = polygon;
		this.offset = offset;
		bounds = GeometryExtensions5.ToShape(polygon);
	}

	void IEventSubscriber.Accept(ProjectionGrid grid)
	{
		if (!GeometryExtensions.Overlaps(bounds, grid.Bounds()) || offset == 0f)
		{
			return;
		}

		float[,] samples = grid.Samples();
		int rows = samples.GetLength(0);
		int columns = samples.GetLength(1);
		// Dividing by count minus one puts the first and last samples on the bounds edges.
		double rowSpacing = grid.Bounds().GetHeight() / (rows - 1);
		double columnSpacing = grid.Bounds().GetWidth() / (columns - 1);
		Func<int, double> columnToX = FunctionFactory.MakeDistanceLinearFunction(grid.Bounds(), columnSpacing);
		Func<int, double> rowToY = FunctionFactory.MakeHeightLinearFunction(grid.Bounds(), rowSpacing);

		for (int row = 0; row < rows; row++)
		{
			double y = rowToY(row);
			for (int column = 0; column < columns; column++)
			{
				// Cells whose sample differs from grid.OriginX() are left unchanged.
				if (samples[row, column] != grid.OriginX())
				{
					continue;
				}

				double x = columnToX(column);
				if (!GeometryExtensions5.ContainsPoint(polygon, new Point2D(x, y)))
				{
					continue;
				}

				// Copying the current function into a local lets the new lambda call the old one
				// rather than the array slot, which will then hold the new lambda.
				Func<float, float> callback = grid.Functions()[row, column];
				// An empty cell gets a plain offset and the grid index is incremented. An existing
				// function is wrapped so the offset applies to its input first: offset 2 on t =>
				// t*3 gives 3(t+2).
				if (callback == null)
				{
					grid.Functions()[row, column] = t => t + offset;
					grid.SetIndex(grid.Index() + 1);
				}
				else
				{
					grid.Functions()[row, column] = t => callback(t + offset);
				}
			}
		}
	}

	void IDisposable.Dispose()
	{
	}
}
