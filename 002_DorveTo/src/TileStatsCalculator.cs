/// <summary>
/// Scans a polygon in square blocks of 256 × 256 samples. It totals the positive and non-positive
/// heights inside the polygon and finds weighted centres of where a second surface lies above or
/// below a first. DownloadFile walks the blocks and samples each from the measurement source. It
/// keeps only points that the SpatialBucketIndex places inside the polygon and accumulates sums,
/// counts and extremes. DownloadRange first runs DownloadFile on a source merged from both inputs
/// and uses two of its totals to scale per-sample weights, then walks the same blocks again
/// comparing the two grids. Both methods get their sample spacing from the area through GetCellSize
/// and report progress after each block.
/// </summary>
internal sealed class TileStatsCalculator : IFileDownloader {
    private readonly IItemResolver2 sourceMerger;
    private readonly IDocumentModel documentModel;
    public TileStatsCalculator(IItemResolver2 sourceMerger, IDocumentModel documentModel) {
        this.sourceMerger = sourceMerger;
        this.documentModel = documentModel;
    }
    async System.Threading.Tasks.Task<SampleStatistics> IFileDownloader.DownloadFile(ReadOnlyPointList tileId, IMeasurementSource sampler, System.Func<double, System.Threading.Tasks.Task> progress) {
        double weight = 0d;
        // Captures weight, which is known only once the block count is computed below; each call
        // reports the fraction of blocks done.
        System.Threading.Tasks.Task ReportProgress(int tileCounter) {
            return progress(tileCounter * weight);
        }
        double area = GeometryExtensions5.ComputeArea(tileId);
        SpatialBucketIndex index = new SpatialBucketIndex(tileId);
        double cellSize = GetCellSize(area);
        Rectangle2 bounds = GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(tileId));
        // A block of 256 samples spans 255 cell intervals. Stepping by one more cell puts the next
        // block's first sample one cell past this block's last, so no sample is read twice.
        // Starting half a cell in from the bounds puts samples on cell centres. Example: cellSize
        // 2 gives blocks 510 wide and a step of 512.
        double tileSize = 255d * cellSize;
        double tileStep = tileSize + cellSize;
        double halfCell = cellSize * 0.5;
        // Estimated block count, used only to scale progress; the loops below advance by tileStep,
        // not tileSize.
        double tileCount = System.Math.Ceiling(bounds.GetWidth() / tileSize) * System.Math.Ceiling(bounds.GetHeight() / tileSize);
        weight = 1d / tileCount;
        double negativeSum = 0d;
        double positiveSum = 0d;
        int positiveCount = 0;
        int negativeCount = 0;
        // Negative tracking starts from opposite ends: maxNegative climbs from −∞ toward the value
        // nearest zero, and minNegative falls from 0 to the lowest value. With no positive
        // samples, minPositive stays +∞ and maxPositive stays 0.
        double maxNegative = double.NegativeInfinity;
        double minNegative = 0d;
        double minPositive = double.PositiveInfinity;
        double maxPositive = 0d;
        int tileCounter = 0;
        for (double x = bounds.GetMinX() + halfCell; x < bounds.GetMaxX(); x += tileStep) {
            double right = x + tileSize;
            for (double y = bounds.GetMinY() + halfCell; y < bounds.GetMaxY(); y += tileStep) {
                double top = y + tileSize;
                Rectangle2 tile = new Rectangle2(x, y, right, top);
                ElevationGrid grid = sampler.GetSampleAt(tile, 256);
                for (int row = 0; row < 256; row++) {
                    double pointY = GridExtensions.SampleColumn(grid, row);
                    for (int col = 0; col < 256; col++) {
                        double pointX = GridExtensions.SampleRow(grid, col);
                        Point2D point = new Point2D(pointX, pointY);
                        if (index.Contains(point)) {
                            float value = grid.GetHeights()[row, col];
                            if (value != grid.GetNoDataValue()) {
                                // Zero falls into the negative branch. negativeSum stores
                                // magnitudes: samples −2 and −0.5 give negativeSum 2.5,
                                // minNegative −2 and maxNegative −0.5.
                                if (value > 0f) {
                                    positiveSum += value;
                                    positiveCount++;
                                    if (value > maxPositive) {
                                        maxPositive = value;
                                    }
                                    if (value < minPositive) {
                                        minPositive = value;
                                    }
                                } else {
                                    negativeSum -= value;
                                    negativeCount++;
                                    if (value < minNegative) {
                                        minNegative = value;
                                    }
                                    if (value > maxNegative) {
                                        maxNegative = value;
                                    }
                                }
                            }
                        }
                    }
                }
                tileCounter++;
                await ReportProgress(tileCounter);
            }
        }
        // Each sample stands for one square cell, so a sum times the cell area gives a volume:
        // cellSize 2 and positiveSum 10 give 40. The negative volume is passed first, and
        // negativeSum is passed again as the fourth argument.
        double cellArea = cellSize * cellSize;
        double positiveVolume = positiveSum * cellArea;
        return new SampleStatistics(negativeSum * cellArea, maxNegative, minNegative, negativeSum, negativeCount, positiveVolume, minPositive, maxPositive, positiveSum, positiveCount);
    }
    async System.Threading.Tasks.Task<System.ValueTuple<System.Nullable<Vector32>, System.Nullable<Vector32>>> IFileDownloader.DownloadRange(ReadOnlyPointList tileId, IMeasurementSource firstSampler, IMeasurementSource secondSampler, System.Func<double, System.Threading.Tasks.Task> progress) {
        double weight = 0d;
        System.Threading.Tasks.Task ReportProgress(int tileCounter) {
            return progress(tileCounter * weight);
        }
        // The merged source feeds a full DownloadFile pass that uses the same progress callback.
        // Progress therefore runs through that first pass before this method's own block loop
        // reports again from the start.
        IMeasurementSource merged = sourceMerger.Merge(firstSampler, secondSampler, tileId);
        SampleStatistics stats = await ((IFileDownloader)this).DownloadFile(tileId, merged, progress);
        // Reciprocals of two totals from that pass; each sample's weight below is its difference
        // magnitude times the matching reciprocal.
        double negativeWeight = 1d / stats.GetTotal();
        double positiveWeight = 1d / stats.GetOffset();
        SpatialBucketIndex index = new SpatialBucketIndex(tileId);
        double area = GeometryExtensions5.ComputeArea(tileId);
        double cellSize = GetCellSize(area);
        Rectangle2 bounds = GeometryExtensions.BoundsOf(GeometryExtensions5.ToPointList(tileId));
        double tileSize = 255d * cellSize;
        // The statistics pass's samples (cell centres), so the weights from its totals add to one.
        double tileStep = tileSize + cellSize;
        double halfCell = cellSize * 0.5;
        double tileCount = System.Math.Ceiling(bounds.GetWidth() / tileSize) * System.Math.Ceiling(bounds.GetHeight() / tileSize);
        weight = 1d / tileCount;
        // Coordinates are summed relative to the bounds corner and baseZ, which keeps the terms
        // small next to large map coordinates. The corner and baseZ are added back when the
        // centres are built.
        double originX = bounds.GetMinX();
        double originY = bounds.GetMinY();
        double baseZ = firstSampler.ComputeValue(bounds.GetCenter());
        double negativeX = 0d;
        double negativeY = 0d;
        double negativeZ = 0d;
        double positiveX = 0d;
        double positiveY = 0d;
        double positiveZ = 0d;
        int positiveCount = 0;
        int negativeCount = 0;
        int tileCounter = 0;
        for (double x = bounds.GetMinX() + halfCell; x < bounds.GetMaxX(); x += tileStep) {
            double right = x + tileSize;
            for (double y = bounds.GetMinY() + halfCell; y < bounds.GetMaxY(); y += tileStep) {
                double top = y + tileSize;
                Rectangle2 tile = new Rectangle2(x, y, right, top);
                ElevationGrid firstGrid = firstSampler.GetSampleAt(tile, 256);
                // Both grids come from the same rectangle at the same resolution, and sample
                // positions are taken from the first grid alone, so row and col must address the
                // same point in both grids.
                ElevationGrid secondGrid = secondSampler.GetSampleAt(tile, 256);
                for (int row = 0; row < 256; row++) {
                    double pointY = GridExtensions.SampleColumn(firstGrid, row);
                    double relativeY = pointY - originY;
                    for (int col = 0; col < 256; col++) {
                        double pointX = GridExtensions.SampleRow(firstGrid, col);
                        double relativeX = pointX - originX;
                        Point2D point = new Point2D(pointX, pointY);
                        if (index.Contains(point)) {
                            float firstValue = GridExtensions.ValueAt(firstGrid, row, col);
                            float secondValue = secondGrid.GetHeights()[row, col];
                            // A missing second value is replaced by the first grid's
                            // NotAssignedSurface before the difference is taken.
                            if (secondValue == secondGrid.GetNoDataValue()) {
                                secondValue = firstGrid.NotAssignedSurface();
                            }
                            double difference = secondValue - firstValue;
                            // relativeZ is the mean of both heights, computed in float, minus
                            // baseZ.
                            double relativeZ = (secondValue + firstValue) / 2f - baseZ;
                            // Equal heights add to neither side. Example: difference 3,
                            // positiveWeight 0.01 and relativeX 100 add 0.03 × 100 = 3 to
                            // positiveX.
                            if (difference > 0d) {
                                double pointWeight = difference * positiveWeight;
                                positiveX += relativeX * pointWeight;
                                positiveY += relativeY * pointWeight;
                                positiveZ += relativeZ * pointWeight;
                                positiveCount++;
                            } else if (difference < 0d) {
                                double pointWeight = System.Math.Abs(difference) * negativeWeight;
                                negativeX += relativeX * pointWeight;
                                negativeY += relativeY * pointWeight;
                                negativeZ += relativeZ * pointWeight;
                                negativeCount++;
                            }
                        }
                    }
                }
                tileCounter++;
                await ReportProgress(tileCounter);
            }
        }
        // A side with no samples yields null rather than a centre at the origin.
        System.Nullable<Vector32> negativeCentre = null;
        if (negativeCount > 0) {
            negativeCentre = new Vector32(originX + negativeX, originY + negativeY, baseZ + negativeZ);
        }
        System.Nullable<Vector32> positiveCentre = null;
        if (positiveCount > 0) {
            positiveCentre = new Vector32(originX + positiveX, originY + positiveY, baseZ + positiveZ);
        }
        return (negativeCentre, positiveCentre);
    }
    /// <summary>
    /// Cell size doubles for each tenfold growth of the tolerance-sized cell count beyond 10,000,
    /// and Max keeps it at least equal to the tolerance. Example: tolerance 1 and area 5,000,000
    /// give 5,000,000 cells. Integer division by 10,000 leaves 500, whose Log10 of 2.69 truncates
    /// to 2, so the cell size is 2² × tolerance = 4.
    /// </summary>
    private double GetCellSize(double area) {
        double tolerance = documentModel.ToleranceMeters();
        long cellCount = (long)(area / System.Math.Pow(tolerance, 2d));
        return System.Math.Max(tolerance, tolerance * System.Math.Pow(2d, (int)System.Math.Log10(cellCount / 10000L)));
    }
}
