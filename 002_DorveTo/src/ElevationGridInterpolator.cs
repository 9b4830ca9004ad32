/*
 * Replaces samples in a projection grid with heights read from an elevation grid, limited to the
 * cells where the optional point index has data. Accept first narrows the work to an index range
 * with GetNeededRange. It then reads a grid of the same extent and size and walks that range. A
 * cell is filled only when its current sample equals region.OriginX(), the new height is not the
 * no-data value, and its position lies in the point index. The region's Count drops for each
 * filled cell, and its Index drops when a pending per-cell function was applied. Dispose passes
 * disposal on to the elevation grid.
 */
using System;

internal sealed class ElevationGridInterpolator : IEventSubscriber, IDisposable
{
	private readonly IElevationGrid elevationGrid;

	private readonly SpatialBucketIndex pointIndex;

	private readonly Rectangle2 pointBounds;

	public ElevationGridInterpolator(IElevationGrid product, SpatialBucketIndex pointGroupResource)
	{
		elevationGrid = product;
		pointIndex = pointGroupResource;
		// Bounds are computed once from every indexed item; a null index leaves them null, which
		// makes the whole grid eligible.
		pointBounds = ((pointGroupResource != null) ? GeometryExtensions5.ToShape(pointGroupResource.GetAllItems()) : null);
	}

	void IEventSubscriber.Accept(ProjectionGrid region)
	{
		float[,] originalHeights = region.Samples();
		int xRawLength = originalHeights.GetLength(0);
		int yRawLength = originalHeights.GetLength(1);
		Rectangle2 regionExtent = region.Bounds();
		// The lengths are passed second-dimension first, so GetNeededRange's mi is the longitude
		// count and mj the latitude count; a null range means no overlap and nothing is read.
		GridRange neededRange = GetNeededRange(regionExtent, yRawLength, xRawLength);
		if (neededRange == null)
		{
			return;
		}
		float[,] newHeights = elevationGrid.ReadGrid(regionExtent, xRawLength, yRawLength);
		if (newHeights == null)
		{
			return;
		}
		double minLat = regionExtent.GetMinY();
		double minLng = regionExtent.GetMinX();
		// The first array dimension steps along latitude (extent height) and the second along
		// longitude (extent width).
		double x = regionExtent.GetHeight() / (double)(xRawLength - 1);
		double y = regionExtent.GetWidth() / (double)(yRawLength - 1);
		// Source cells holding the grid's no-data value are skipped, and the original value is kept.
		float specialHeight = (float)elevationGrid.GetNoDataValue2();
		for (int i = neededRange.GetThird(); i <= neededRange.GetFourth(); i++)
		{
			double latitude = minLat + (double)i * x;
			for (int j = neededRange.GetFirst(); j <= neededRange.GetSecond(); j++)
			{
				// Only cells still holding the value returned by region.OriginX() are filled;
				// cells with any other value are left unchanged.
				if (originalHeights[i, j] == region.OriginX())
				{
					float z = newHeights[i, j];
					if (z != specialHeight)
					{
						double longitude = minLng + (double)j * y;
						if (pointIndex == null || pointIndex.Contains(new Point2D(longitude, latitude)))
						{
							Func<float, float> func = region.Functions()[i, j];
							// Count tracks the cells still to fill; once IsEmpty reports true, the
							// rest of the range is skipped.
							region.SetCount(region.Count() - 1);
							if (func != null)
							{
								// A pending function transforms the new height and is then
								// cleared, so a later pass cannot apply it a second time.
								originalHeights[i, j] = region.Functions()[i, j](z);
								region.Functions()[i, j] = null;
								region.SetIndex(region.Index() - 1);
							}
							else
							{
								originalHeights[i, j] = z;
							}
							if (region.IsEmpty())
							{
								return;
							}
						}
					}
				}
			}
		}
	}

	void IDisposable.Dispose()
	{
		elevationGrid.Dispose();
	}

	/// <summary>
	/// Maps the overlap of extent and point bounds to index ranges by linear scaling with
	/// truncation; e.g. width 10, overlap starting 2.5 past MinX, 41 columns gives (2.5/10)*40 =
	/// 10.
	/// </summary>
	private GridRange GetNeededRange(Rectangle2 extent, int mi, int mj)
	{
		int range_i = mj - 1;
		int range_j = mi - 1;
		if (pointBounds == null)
		{
			// With no point bounds the range covers every index of both dimensions.
			return new GridRange(0, range_j, 0, range_i);
		}
		Rectangle2 dataExtent = GeometryExtensions.Intersection(extent, pointBounds);
		if (dataExtent == null || dataExtent.GetWidth() <= 0.0 || dataExtent.GetHeight() <= 0.0)
		{
			// An empty or degenerate overlap returns null, so Accept leaves the region untouched.
			return null;
		}
		int minRangeI = (int)((dataExtent.GetMinX() - extent.GetMinX()) / extent.GetWidth() * (double)range_j);
		int maxRangeI = (int)((dataExtent.GetMaxX() - extent.GetMinX()) / extent.GetWidth() * (double)range_j);
		int minRangeJ = (int)((dataExtent.GetMinY() - extent.GetMinY()) / extent.GetHeight() * (double)range_i);
		int maxRangeJ = (int)((dataExtent.GetMaxY() - extent.GetMinY()) / extent.GetHeight() * (double)range_i);
		return new GridRange(minRangeI, maxRangeI, minRangeJ, maxRangeJ);
	}
}
