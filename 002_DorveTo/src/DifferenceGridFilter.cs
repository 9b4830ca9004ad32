/*
 * Overwrites a projection grid's samples with the difference between two measurement sources,
 * other minus base, optionally limited to a polygon boundary. Accept skips grids whose bounds miss
 * the boundary's bounding rectangle, fetches both sources' blocks at the grid's size, maps each
 * cell to a coordinate, and writes only where the point lies inside the boundary and neither
 * source holds its nodata value. Other cells keep their existing values. Disposing the filter
 * disposes both sources.
 */
using System;

internal sealed class DifferenceGridFilter : IEventSubscriber, IDisposable
{
	private readonly IMeasurementSource baseSource;

	private readonly IMeasurementSource otherSource;

	private readonly ReadOnlyPointList boundary;

	private readonly Rectangle2 boundaryBounds;

	public DifferenceGridFilter(IMeasurementSource a, IMeasurementSource b, ReadOnlyPointList c)
	{
		baseSource = a;
		otherSource = b;
		boundary = c;
		// The bounding rectangle is a cheap test that rejects a whole grid before any per-point
		// polygon test.
		boundaryBounds = ((c != null) ? GeometryExtensions5.ToShape(c) : null);
	}

	void IDisposable.Dispose()
	{
		baseSource?.Dispose();
		otherSource?.Dispose();
	}

	void IEventSubscriber.Accept(ProjectionGrid a)
	{
		if (boundaryBounds != null && !GeometryExtensions.Overlaps(boundaryBounds, a.Bounds()))
		{
			return;
		}
		float[,] array = a.Samples();
		int rows = array.GetLength(0);
		int columns = array.GetLength(1);
		// Dividing by rows-1 puts the first and last samples on the bounds' edges: height 100 with
		// 11 rows gives a step of 10.
		double rowStep = (double)a.Bounds().GetHeight() / (double)(rows - 1);
		double columnStep = (double)a.Bounds().GetWidth() / (double)(columns - 1);
		ElevationGrid baseGrid = baseSource.GetSampleBlock(a.Bounds(), columns, rows);
		ElevationGrid otherGrid = otherSource.GetSampleBlock(a.Bounds(), columns, rows);
		Func<int, double> columnToX = FunctionFactory.MakeDistanceLinearFunction(a.Bounds(), columnStep);
		Func<int, double> rowToY = FunctionFactory.MakeHeightLinearFunction(a.Bounds(), rowStep);
		for (int i = 0; i < rows; i++)
		{
			double y = rowToY(i);
			for (int j = 0; j < columns; j++)
			{
				Point2D point = new Point2D(columnToX(j), y);
				ReadOnlyPointList points = boundary;
				if (points != null && !GeometryExtensions5.ContainsPoint(points, point))
				{
					continue;
				}
				float baseValue = baseGrid.Matrix()[i, j];
				if (baseValue != baseGrid.NodataValue())
				{
					float otherValue = otherGrid.Matrix()[i, j];
					if (otherValue != otherGrid.NodataValue())
					{
						// Example: base 12.5 and other 15 store 2.5; a drop stores a negative
						// value.
						double value = otherValue - baseValue;
						a.Samples()[i, j] = (float)value;
					}
				}
			}
		}
	}
}
