using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.CoordinateSystem;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// The terrain image of one terrain state: each request paints a grid of cells over an extent by
/// letting the image layers of the layout fill the cells that are still unset (the layout's major
/// colour marks them), top layer first, until none is left; then the pending colour transforms
/// are applied to the background (minor) colour, and the cells no layer reached get it.
/// </summary>
internal sealed class TiledImageCache : IRasterGrid
{
    private readonly int? index;
    private readonly GridLayout layout;
    private readonly int blockSize;
    private readonly int tileSize;
    private readonly IList<IDisposableSubscription> layers;

    public TiledImageCache(int? index, GridLayout layout, int blockSize = 100, int tileSize = 128)
    {
        this.index = index;
        this.layout = layout;
        this.blockSize = blockSize;
        this.tileSize = tileSize;
        layers = layout?.LabelSource()?.Invoke() ?? new List<IDisposableSubscription>();
    }

    public int? GetOptionalIndex() => index;

    public int GetRowCount() => tileSize;

    public int GetColumnCount() => blockSize;

    public Color GetColorAt(double x, double y)
    {
        double half = Math.Max(layout?.Spacing() ?? 0d, double.Epsilon) / 2d;
        return GetCellAt(new Rectangle2(x - half, y - half, x + half, y + half), 1, 1).GetColors()[0, 0];
    }

    public Color GetColorAt(Point2D point) => GetColorAt(point.X, point.Y);

    /// <summary>
    /// The opacity of the colour at the place.
    /// </summary>
    public byte GetValueAt(double x, double y) => GetColorAt(x, y).Alpha;

    public byte GetValueAt(Point2D point) => GetValueAt(point.X, point.Y);

    public SurveyGrid2 GetCell(Rectangle2 bounds, int level) => GetCellAt(bounds, level, level);

    public SurveyGrid2 GetCellAt(Rectangle2 bounds, int column, int row)
    {
        Color unset = layout != null ? layout.MajorColor() : default(Color);
        Color background = layout != null ? layout.MinorColor() : default(Color);
        CoordinateSystemAxisX axisX = layout != null ? layout.XAxis() : default(CoordinateSystemAxisX);
        CoordinateSystemAxisY axisY = layout != null ? layout.YAxis() : default(CoordinateSystemAxisY);
        Color[,] colors = new Color[row, column];
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                colors[i, j] = unset;
            }
        }
        Func<Color, Color>[,] transforms = new Func<Color, Color>[row, column];
        SurveyGrid grid = new SurveyGrid(colors, transforms, unset, background, bounds, axisX, axisY);
        foreach (IDisposableSubscription layer in layers)
        {
            layer.Attach(grid);
            if (grid.IsAtStart())
            {
                break;
            }
        }
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < column; j++)
            {
                if (colors[i, j] == unset)
                {
                    Func<Color, Color> transform = transforms[i, j];
                    colors[i, j] = transform != null ? transform(background) : background;
                }
            }
        }
        return new SurveyGrid2(colors, bounds, axisX, axisY);
    }

    public void Dispose()
    {
        foreach (IDisposableSubscription layer in layers)
        {
            layer.Dispose();
        }
        layers.Clear();
    }
}
