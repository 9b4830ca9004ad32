using System;

/// <summary>
/// The view volume (frustum) of a screen rectangle: the rectangle's corners, in the -1..1 range of
/// the projected view, taken back through the camera's view and projection transforms to the near
/// and far planes. TetraFacets takes three near corners and three far ones, each of its six facets
/// facing into the volume (IsPointInside counts a point in front of every facet as inside).
/// </summary>
internal static class BoundsFactory
{
    public static TetraFacets Create(double minX, double minY, double maxX, double maxY, BrushValue view, BrushValue projection)
    {
        double[,] inverse = Invert(view * projection);
        // The projected view is left-handed (depth grows away from the eye), so the rectangle is
        // taken with its y mirrored to keep every facet's normal pointing into the volume.
        return new TetraFacets(
            Unproject(inverse, minX, maxY, -1d),
            Unproject(inverse, maxX, maxY, -1d),
            Unproject(inverse, maxX, minY, -1d),
            Unproject(inverse, minX, maxY, 1d),
            Unproject(inverse, minX, minY, 1d),
            Unproject(inverse, maxX, minY, 1d));
    }

    private static Vector32 Unproject(double[,] inverse, double x, double y, double z)
    {
        double[] point = { x, y, z, 1d };
        double[] result = new double[4];
        for (int column = 0; column < 4; column++)
        {
            for (int row = 0; row < 4; row++)
            {
                result[column] += point[row] * inverse[row, column];
            }
        }
        return new Vector32(result[0] / result[3], result[1] / result[3], result[2] / result[3]);
    }

    /// <summary>
    /// Gauss-Jordan elimination with partial pivoting; a singular transform throws.
    /// </summary>
    private static double[,] Invert(BrushValue matrix)
    {
        double[,] a = new double[4, 8];
        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                a[row, column] = matrix[row, column];
            }
            a[row, row + 4] = 1d;
        }
        for (int column = 0; column < 4; column++)
        {
            int pivot = column;
            for (int row = column + 1; row < 4; row++)
            {
                if (Math.Abs(a[row, column]) > Math.Abs(a[pivot, column]))
                {
                    pivot = row;
                }
            }
            if (a[pivot, column] == 0d)
            {
                throw new InvalidOperationException();
            }
            for (int k = 0; k < 8; k++)
            {
                double swap = a[column, k];
                a[column, k] = a[pivot, k];
                a[pivot, k] = swap;
            }
            double scale = a[column, column];
            for (int k = 0; k < 8; k++)
            {
                a[column, k] /= scale;
            }
            for (int row = 0; row < 4; row++)
            {
                if (row != column)
                {
                    double factor = a[row, column];
                    for (int k = 0; k < 8; k++)
                    {
                        a[row, k] -= factor * a[column, k];
                    }
                }
            }
        }
        double[,] inverse = new double[4, 4];
        for (int row = 0; row < 4; row++)
        {
            for (int column = 0; column < 4; column++)
            {
                inverse[row, column] = a[row, column + 4];
            }
        }
        return inverse;
    }
}
