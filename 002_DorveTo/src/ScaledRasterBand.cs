/*
 * Exposes band 1 of a GDAL raster as an elevation grid, converting stored values to elevations as
 * value * scale + offset for cell reads and for the minimum, maximum and mean. Dataset access goes
 * through the base class's CallWithRetry, which is given the calling member's name. A grid read
 * works out a source window from the requested area and the raster's cached extent, then reads it
 * with cubic-spline resampling. It then reverses the row order, scales every valid cell and pads
 * the block out to the requested size. HasData reports false whenever the maximum or mean cannot
 * be obtained.
 */
using System;
using OSGeo.GDAL;

internal partial class ScaledRasterBand : RasterDatasetBase, IElevationGrid, IPropertyBag, IDisposable
{
    /// <summary>
    /// Example: scale 0.01 and offset 100 turn a stored 2500 into 125. No-data and NaN cells are
    /// never scaled.
    /// </summary>
    private readonly float scale;
    private readonly float offset;
    private static bool initialized;

    /// <summary>
    /// This public constructor always opens read-only; the protected one below lets derived classes
    /// pass their own access mode.
    /// </summary>
    public ScaledRasterBand(string absolutePath, float scale, float offset, DedicatedThreadScheduler scheduler) : base(absolutePath, Access.GA_ReadOnly, scheduler)
    {
        this.scale = scale;
        this.offset = offset;
    }

    protected ScaledRasterBand(string fileName, Access access, float scale, float offset, DedicatedThreadScheduler scheduler) : base(fileName, access, scheduler)
    {
        this.scale = scale;
        this.offset = offset;
    }

    float[,] IElevationGrid.ReadGrid(Rectangle2 startMapCoord, int totalNumColumns, int totalNumRows)
    {
        return ReadFloatRasterBand(startMapCoord, totalNumColumns, totalNumRows);
    }

    bool IElevationGrid.HasData()
    {
        // Any exception reaching here counts as no data, including the InvalidOperationException
        // raised when band 1 reports no maximum.
        try
        {
            ComputeMaximum();
            ComputeAverage();
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    double IElevationGrid.GetMaximum2()
    {
        return ComputeMaximum();
    }

    double IElevationGrid.GetAverage()
    {
        return ComputeAverage();
    }

    double IElevationGrid.GetMinimum2()
    {
        return ComputeMinimum();
    }

    /// <summary>
    /// The raster's extent, with the lowest and highest elevation as its Z range; null when the
    /// raster has no extent or no elevation statistics.
    /// </summary>
    Envelope IElevationGrid.GetBounds()
    {
        // HasData is checked first, so a raster without a maximum or mean yields null instead of
        // throwing.
        Rectangle2 extent = GetCachedExtent(string.Empty);
        if (extent == null || !((IElevationGrid)this).HasData())
        {
            return null;
        }

        return new Envelope(extent.GetMinX(), extent.GetMinY(), ComputeMinimum(), extent.GetMaxX(), extent.GetMaxY(), ComputeMaximum());
    }

    int IElevationGrid.GetCount()
    {
        // The dataset's band count, although every other read here uses band 1 only.
        return CallWithRetry(() => GetDataset().RasterCount, true, nameof(IElevationGrid.GetCount));
    }

    private double ComputeMinimum()
    {
        return CallWithRetry(GetMinimumTerrainElevationMeters, true, nameof(ComputeMinimum));
    }

    private double ComputeMaximum()
    {
        return CallWithRetry(GetMaximumTerrainElevationMeters, true, nameof(ComputeMaximum));
    }

    /// <summary>
    /// The mean of the band's cells that hold data, scaled and offset like the cells.
    /// </summary>
    private double ComputeAverage()
    {
        return CallWithRetry(() =>
        {
            // Passing false for approximate asks GDAL to scan all cells rather than estimate; the
            // mean comes back in stored units, hence the scaling after.
            GetDataset().GetRasterBand(1).ComputeStatistics(false, out _, out _, out double mean, out _, null, null);
            return mean * scale + offset;
        }, true, nameof(ComputeAverage));
    }

    private string GetDisplayName()
    {
        return System.IO.Path.GetFileName(GetPath());
    }

    /// <summary>
    /// Reads the area into a grid of totalNumRows by totalNumColumns, its first row at the area's
    /// minimum Y; cells outside the raster hold the no-data value.
    /// </summary>
    private float[,] ReadFloatRasterBand(Rectangle2 area, int totalNumColumns, int totalNumRows)
    {
        // ReadWindow is handed to CallWithRetry as a method, so a retry redoes both the window
        // computation and the read.
        RasterWindowReader reader = new RasterWindowReader
        {
            owner = this,
            sourceExtent = area,
            totalNumColumns = totalNumColumns,
            targetExtent = GetCachedExtent(string.Empty),
            totalNumRows = totalNumRows
        };
        RasterBlock block = CallWithRetry(reader.ReadWindow, true, nameof(ReadFloatRasterBand));
        // A null block means the window was zero pixels wide or tall, and the caller then gets a
        // grid filled entirely with the no-data value.
        if (block == null)
        {
            return GridCache.CreateFloatGrid((float)GetNoDataValue2(), totalNumRows, totalNumColumns);
        }

        float[,] data = GetRasterArrayPortion(block.GetValues(), block.GetWidth(), block.GetHeight(), scale, block.GetNoData(), offset);
        // The block's start offsets place the pixels that were read inside the full requested
        // grid.
        return PadToSize(data, block.GetOffsetX(), block.GetOffsetY(), totalNumRows, totalNumColumns, block.GetNoData());
    }

    public double GetNoDataValue2()
    {
        // Read directly from band 1, without CallWithRetry.
        GetDataset().GetRasterBand(1).GetNoDataValue(out double value, out int hasValue);
        if (hasValue > 0)
        {
            return value;
        }

        // When band 1 declares no no-data value, -99999 is returned instead.
        return -99999d;
    }

    #region Private Members

    /// <summary>
    /// Walks the buffer in order while writing rows from the bottom index up. With three rows,
    /// buffer rows 0, 1 and 2 land in array rows 2, 1 and 0. NaN becomes the missing value, and a
    /// cell equal to the missing value is kept as is. Any other cell is scaled. Example: scale 2,
    /// offset 10 and missing -99999 turn 5 into 20 and leave -99999 alone.
    /// </summary>
    private float[,] GetRasterArrayPortion(float[] data, int numXPixels, int numYPixels, float valueScale, float missingDataValue, float valueOffset)
    {
        int currentIndex = 0;
        float[,] rasterArray = new float[numYPixels, numXPixels];

        int xStep = 1;
        int rowStart = numYPixels - 1;
        int rowStep = -1;
        for (int row = rowStart; row >= 0; row += rowStep)
        {
            for (int curCol = 0; curCol < numXPixels; curCol += xStep)
            {
                float datum = data[currentIndex];
                if (float.IsNaN(datum))
                {
                    datum = missingDataValue;
                }
                else if (datum != missingDataValue)
                {
                    datum *= valueScale;
                    datum += valueOffset;
                }

                rasterArray[row, curCol] = datum;
                currentIndex++;
            }
        }

        return rasterArray;
    }

    private static float[,] PadToSize(float[,] data, int offsetX, int offsetY, int numRows, int numColumns, float missingDataValue)
    {
        // A block already at full size is returned as is, with no copy.
        if (data.GetLength(0) == numRows && data.GetLength(1) == numColumns)
        {
            return data;
        }

        // Example: a 4-by-5 block at offsetX 1 and offsetY 2 fills rows 2 to 5 and columns 1 to 5
        // of the grid; offset plus block size must fit inside numRows by numColumns.
        float[,] padded = GridCache.CreateFloatGrid(missingDataValue, numRows, numColumns);
        for (int row = 0; row < data.GetLength(0); row++)
        {
            for (int column = 0; column < data.GetLength(1); column++)
            {
                padded[offsetY + row, offsetX + column] = data[row, column];
            }
        }

        return padded;
    }

    private Rectangle2 GetDatasetExtent()
    {
        return DatasetExtensions.GetExtent(GetDataset());
    }

    private string GetUnitsMetadata()
    {
        return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.Units);
    }

    private string GetProjectionMetadata()
    {
        return DatasetExtensions.GetMetadataItem2(GetDataset(), MetadataKeys.Projection);
    }

    /// <summary>
    /// Converts GDAL's stored minimum to elevation. If GetMinimum throws an ApplicationException
    /// containing a particular resolved text, this counts as having no statistic, and any other
    /// exception propagates. With no statistic it throws an InvalidOperationException naming the
    /// file.
    /// </summary>
    private double GetMinimumTerrainElevationMeters()
    {
        Band band = GetDataset().GetRasterBand(1);
        double value;
        int hasValue;
        try
        {
            band.GetMinimum(out value, out hasValue);
        }
        catch (ApplicationException ex)
        {
            if (!ex.Message.Contains(StringResolver.ResolveString(-1973044545)))
            {
                throw;
            }

            hasValue = 0;
            value = 0d;
        }

        if (hasValue == 0)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973044660) + GetDisplayName() + StringResolver.ResolveString(-1973044736));
        }

        return value * scale + offset;
    }

    private double GetMaximumTerrainElevationMeters()
    {
        Band band = GetDataset().GetRasterBand(1);
        double value;
        int hasValue;
        try
        {
            // Unlike the minimum, an exception of any type is checked for the resolved text here.
            band.GetMaximum(out value, out hasValue);
        }
        catch (Exception ex)
        {
            if (!ex.Message.Contains(StringResolver.ResolveString(-1973044545)))
            {
                throw;
            }

            hasValue = 0;
            value = 0d;
        }

        if (hasValue == 0)
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973044692));
        }

        return value * scale + offset;
    }

    #endregion

    /// <summary>
    /// Carries the inputs for one window read; its fields are filled by the initializer in
    /// ReadFloatRasterBand.
    /// </summary>
    private sealed class RasterWindowReader
    {
        public ScaledRasterBand owner;
        public Rectangle2 sourceExtent;
        public int totalNumColumns;
        public Rectangle2 targetExtent;
        public int totalNumRows;

        internal RasterBlock ReadWindow()
        {
            Dataset dataset = owner.GetDataset();
            // Each axis yields an integer source window, the output pixel count, the start offset
            // within the requested grid, and a fractional source window for resampling.
            owner.ComputeWindowForward(sourceExtent.GetMinX(), sourceExtent.GetMaxX(), totalNumColumns, targetExtent.GetMinX(), targetExtent.GetMaxX(), dataset.RasterXSize, out int xOff, out int xSize, out int startXPixels, out int numXPixels, out double dfXOff, out double dfXSize);
            owner.ComputeWindowReverse(sourceExtent.GetMinY(), sourceExtent.GetMaxY(), totalNumRows, targetExtent.GetMinY(), targetExtent.GetMaxY(), owner.GetDataset().RasterYSize, out int yOff, out int ySize, out int startYPixels, out int numYPixels, out double dfYOff, out double dfYSize);

            float[] data = new float[numXPixels * numYPixels];
            float missingDataValue = (float)owner.GetNoDataValue2();
            if (numXPixels == 0 || numYPixels == 0)
            {
                return null;
            }

            int[] bandMap = { 1 };
            // bFloatingPointWindowValidity = 1 makes GDAL use the fractional dfXOff to dfYSize
            // window, so cubic-spline resampling samples sub-pixel positions.
            RasterIOExtraArg extraArgs = new RasterIOExtraArg
                                         {
                                             nVersion                     = 1,
                                             eResampleAlg                 = RIOResampleAlg.GRIORA_CubicSpline,
                                             dfXOff                       = dfXOff,
                                             dfYOff                       = dfYOff,
                                             dfXSize                      = dfXSize,
                                             dfYSize                      = dfYSize,
                                             bFloatingPointWindowValidity = 1
                                         };

            // Resamples the xSize-by-ySize source window of band 1 into a numXPixels-by-numYPixels
            // buffer; zero spacings select GDAL's default packed layout.
            owner.GetDataset().ReadRaster(xOff, yOff, xSize, ySize, data, numXPixels, numYPixels, 1, bandMap, 0, 0, 0, extraArgs);

            return new RasterBlock(data, numXPixels, numYPixels, missingDataValue, startXPixels, startYPixels);
        }
    }

    /// <summary>
    /// Holds one read window's raw values in stored units, along with its size, no-data value and
    /// start offsets in the output grid.
    /// </summary>
    private sealed class RasterBlock
    {
        private readonly float[] values;
        private readonly int width;
        private readonly int height;
        private readonly float noData;
        private readonly int offsetX;
        private readonly int offsetY;

        public RasterBlock(float[] values, int width, int height, float noData, int offsetX, int offsetY)
        {
            this.values = values;
            this.width = width;
            this.height = height;
            this.noData = noData;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
        }

        public float[] GetValues()
        {
            return values;
        }

        public int GetWidth()
        {
            return width;
        }

        public int GetHeight()
        {
            return height;
        }

        public float GetNoData()
        {
            return noData;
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
