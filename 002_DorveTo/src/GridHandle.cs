using System;
using OSGeo.GDAL;

/// <summary>
/// The writable elevation grid that RasterCache makes for a new raster file: the file's first band,
/// opened for update, written block by block and read back as an elevation grid.
/// </summary>
internal sealed class GridHandle : ScaledRasterBand, IProjectSession, IElevationGrid, IPropertyBag, IDisposable
{
    public GridHandle(string fileName, float scale, float offset, DedicatedThreadScheduler scheduler)
        : base(fileName, Access.GA_Update, scale, offset, scheduler)
    {
    }

    /// <summary>
    /// The values' first row is the block's southern edge, while the raster's rows run from the
    /// north, so the block is written with its rows flipped.
    /// </summary>
    void IProjectSession.WriteBlock(int column, int row, int width, int height, float[,] values)
    {
        float[] data = new float[width * height];
        for (int line = 0, index = 0; line < height; line++)
        {
            for (int cell = 0; cell < width; cell++, index++)
            {
                data[index] = values[height - 1 - line, cell];
            }
        }

        RunWithRetry(() => GetDataset().GetRasterBand(1).WriteRaster(column, row, width, height, data, width, height, 0, 0), false, nameof(IProjectSession.WriteBlock));
    }

    /// <summary>
    /// Computes the band's statistics, which the grid's minimum and maximum are read from, and writes
    /// the file; a grid without any data cell throws.
    /// </summary>
    void IProjectSession.Flush()
    {
        RunWithRetry(() =>
        {
            DatasetExtensions.ComputeStatisticsWithProgress(GetDataset(), progress => false);
            GetDataset().FlushCache();
        }, false, nameof(IProjectSession.Flush));
    }

    /// <summary>
    /// Fills the no-data cells from the data cells up to the given number of cells away, reporting
    /// its progress as a fraction; the visitor answers true to stop.
    /// </summary>
    void IProjectSession.ForEachSample(int step, Func<double, bool> visitor)
    {
        RunWithRetry(() => DatasetExtensions.FillNoData(GetDataset(), step, visitor), false, nameof(IProjectSession.ForEachSample));
    }

    /// <summary>
    /// Opens the file again, dropping what was written since the last flush.
    /// </summary>
    void IProjectSession.Reset()
    {
        ReloadDataset();
    }
}
