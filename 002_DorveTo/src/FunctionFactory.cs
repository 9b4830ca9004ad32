using System;

internal static class FunctionFactory
{
    public static Func<int, double> MakeHeightLinearFunction(Rectangle2 bounds, double step)
    {
        // value at index i, starting from the bottom of the bounds
        return i => bounds.GetMinY() + i * step;
    }

    public static Func<int, double> MakeDistanceLinearFunction(Rectangle2 bounds, double step)
    {
        // value at index i, starting from the left of the bounds
        return i => bounds.GetMinX() + i * step;
    }

    /// <summary>
    /// Maps the left edge linearly into [0, binCount). For example, bounds 0..100 with 10 bins put
    /// minX 35 into bin 3. There is no clamp, so edges outside bounds give out-of-range indices.
    /// </summary>
    public static Func<Rectangle2, int> MakeArgumentBin(Rectangle2 bounds, int binCount)
    {
        // returns index of bin corresponding to the left edge
        return rectangle => (int)((rectangle.GetMinX() - bounds.GetMinX()) / bounds.GetWidth() * binCount);
    }

    /// <summary>
    /// The right edge equals bounds max at the end, which would index binCount, so it is clamped to
    /// the last bin. There is no lower clamp.
    /// </summary>
    public static Func<Rectangle2, int> MakeTimeBinIndex(Rectangle2 bounds, int binCount)
    {
        // returns index of bin corresponding to the right edge
        return rectangle => Math.Min(binCount - 1,
            (int)((rectangle.GetMaxX() - bounds.GetMinX()) / bounds.GetWidth() * binCount));
    }

    /// <summary>
    /// Same mapping as MakeArgumentBin, applied to the bottom edge and height.
    /// </summary>
    public static Func<Rectangle2, int> MakeHeightBin(Rectangle2 bounds, int binCount)
    {
        // returns index of bin corresponding to the bottom edge
        return rectangle => (int)((rectangle.GetMinY() - bounds.GetMinY()) / bounds.GetHeight() * binCount);
    }

    public static Func<Rectangle2, int> MakeTimeBinClamp(Rectangle2 bounds, int binCount)
    {
        // returns index of bin corresponding to the top edge
        return rectangle => Math.Min(binCount - 1,
            (int)((rectangle.GetMaxY() - bounds.GetMinY()) / bounds.GetHeight() * binCount));
    }
}
