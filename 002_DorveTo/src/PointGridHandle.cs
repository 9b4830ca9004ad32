/*
 * Opens a raster file through GDAL in update mode on a dedicated-thread scheduler. It writes
 * blocks of colors into bands 1 to 3 as separate red, green and blue byte planes. FillSheet first
 * splits the color grid into the three planes, then issues all three band writes inside one
 * RunWithRetry call. Dispose flushes the dataset's cache before disposing it, so buffered writes
 * reach the file.
 */
using System;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class PointGridHandle : RasterColorReader, IImageWriter, IRasterSource, IPropertyBag, IDisposable
{
    public PointGridHandle(string fileName, DedicatedThreadScheduler scheduler) : base(fileName, OSGeo.GDAL.Access.GA_Update, scheduler)
    {
    }

    void IDisposable.Dispose()
    {
        this.RunWithRetry(() =>
        {
            this.GetDataset().FlushCache();
            this.GetDataset().Dispose();
        }, false, string.Empty);
    }

    /// <summary>
    /// Запись цветов в три канала растра.
    /// </summary>
    /// <param name="xOrigin">Базовый Х.</param>
    /// <param name="yOrigin">Базовый Y.</param>
    /// <param name="xCount">Х-Емкость.</param>
    /// <param name="yCount">Y-Емкость.</param>
    /// <param name="colors">Лат Х Lon - Двумерные цвета.</param>
    void IImageWriter.FillSheet(int xOrigin, int yOrigin, int xCount, int yCount, Color[,] colors)
    {
        var bandsComponents = CreateSampleComponents(colors);

        this.RunWithRetry(() =>
        {
            // Each plane is passed with buffer size xCount by yCount, so colors should hold xCount
            // times yCount entries. Pixel and line spacing of 0 let GDAL assume tightly packed
            // bytes.
            this.GetDataset().GetRasterBand(1).WriteRaster(xOrigin, yOrigin, xCount, yCount, bandsComponents.Item1, xCount,
                yCount, 0, 0);
            this.GetDataset().GetRasterBand(2).WriteRaster(xOrigin, yOrigin, xCount, yCount, bandsComponents.Item2, xCount,
                yCount, 0, 0);
            this.GetDataset().GetRasterBand(3).WriteRaster(xOrigin, yOrigin, xCount, yCount, bandsComponents.Item3, xCount,
                yCount, 0, 0);
        }, false, string.Empty);
    }

    private static Tuple<byte[], byte[], byte[]> CreateSampleComponents(Color[,] colors)
    {
        int xSize = colors.GetLength(0);
        int ySize = colors.GetLength(1);

        byte[] bytesR = new byte[colors.Length];
        byte[] bytesG = new byte[colors.Length];
        byte[] bytesB = new byte[colors.Length];

        // The first index runs from last to 0 while i counts up, so the planes are flipped along
        // that dimension. For a 2 by 3 grid, colors[1,0..2] fill bytes 0 to 2 and colors[0,0..2]
        // fill bytes 3 to 5.
        for (int i = 0, lat = xSize - 1; lat >= 0; lat--)
        {
            for (int lon = 0; lon < ySize; lon++)
            {
                var rgbColor = colors[lat, lon];

                bytesR[i] = rgbColor.Red;
                bytesG[i] = rgbColor.Green;
                bytesB[i] = rgbColor.Blue;

                ++i;
            }
        }

        return new Tuple<byte[], byte[], byte[]>(bytesR, bytesG, bytesB);
    }
}
