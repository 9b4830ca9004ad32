using System;
using DorveTo.Core.Common.Facade;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Paints an image layer (a raster read from a file) into the map grid, as ThresholdColorizer does
/// for the cut/fill map: only cells still unset are touched, cells outside the clip polygon, outside
/// the raster or within the no-data tolerance of the no-data colour are left to the layers below.
/// A transparency of 0 settles the cell with the image colour; above 0 the cell gets a transform
/// that blends the colour below (weight: the transparency) with the image colour.
/// </summary>
internal sealed class MarkerElement : IDisposableSubscription
{
    private readonly IRasterSource raster;
    private readonly float transparency;
    private readonly Color noDataColor;
    private readonly byte noDataTolerance;
    private readonly SpatialBucketIndex clip;

    /// <summary>
    /// clip may be null: the whole raster is then drawn.
    /// </summary>
    public MarkerElement(IRasterSource raster, float transparency, Color noDataColor, byte noDataTolerance, SpatialBucketIndex clip)
    {
        this.raster = raster;
        this.transparency = transparency;
        this.noDataColor = noDataColor;
        this.noDataTolerance = noDataTolerance;
        this.clip = clip;
    }

    void IDisposableSubscription.Attach(SurveyGrid grid)
    {
        Color[,] colors = grid.GetColors();
        int rows = colors.GetLength(0);
        int columns = colors.GetLength(1);
        Rectangle2 area = grid.GetSettings();
        if (rows == 0 || columns == 0 || area.GetWidth() <= 0d || area.GetHeight() <= 0d)
        {
            return;
        }

        // Row 0 lies at the area's minimum Y, as in the pixels the raster returns.
        Color[,] pixels = raster.ReadPixels(area, columns, rows);
        for (int row = 0; row < rows; row++)
        {
            double y = CellPosition(area.GetMinY(), area.GetHeight(), row, rows);
            for (int column = 0; column < columns; column++)
            {
                if (colors[row, column] != grid.GetColorA())
                {
                    continue;
                }

                Color pixel = pixels[row, column];
                if (pixel.Alpha == 0 || IsNoData(pixel))
                {
                    continue;
                }

                double x = CellPosition(area.GetMinX(), area.GetWidth(), column, columns);
                if (clip != null && !clip.Contains(new Point2D(x, y)))
                {
                    continue;
                }

                Func<Color, Color> below = grid.GetTransforms()[row, column];
                if (transparency > 0f)
                {
                    Func<Color, Color> blend = color => color.Alpha == 0 ? pixel : ColorFacade.Lerp(color, pixel, transparency);
                    // An existing transform is applied to the blended colour; only a cell that had
                    // none counts as newly transformed.
                    grid.GetTransforms()[row, column] = below == null ? blend : color => below(blend(color));
                    if (below == null)
                    {
                        grid.SetCursorIndex(grid.GetCursorIndex() + 1);
                    }
                }
                else
                {
                    colors[row, column] = below == null ? pixel : below(pixel);
                    if (below != null)
                    {
                        grid.GetTransforms()[row, column] = null;
                        grid.SetCursorIndex(grid.GetCursorIndex() - 1);
                    }

                    grid.SetPointCount(grid.GetPointCount() - 1);
                    if (grid.IsAtStart())
                    {
                        return;
                    }
                }
            }
        }
    }

    void IDisposable.Dispose()
    {
        raster.Dispose();
    }

    private bool IsNoData(Color pixel)
    {
        return Math.Abs(pixel.Red - noDataColor.Red) <= noDataTolerance
            && Math.Abs(pixel.Green - noDataColor.Green) <= noDataTolerance
            && Math.Abs(pixel.Blue - noDataColor.Blue) <= noDataTolerance;
    }

    /// <summary>
    /// Cells run from one edge of the area to the other; a single cell sits in the middle.
    /// </summary>
    private static double CellPosition(double start, double length, int index, int count)
    {
        return count > 1 ? start + index * length / (count - 1) : start + length / 2d;
    }
}
