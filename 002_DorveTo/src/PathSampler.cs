/*
 * Generates sample points over a path on a regular grid, either rotated or hex-offset, tilted by
 * an angle. The two interface methods differ only in the layout factory handed to Sample, which
 * builds a pair of functions mapping a column and row to x and y offsets. The point-walking Sample
 * overload scans columns across the path bounds, climbs rows from the bottom edge to the top and
 * yields the points that lie in both the bounds and the path.
 */
using System;
using System.Collections.Generic;

internal sealed class PathSampler : IGridCalculator
{
    IEnumerable<Point2D> IGridCalculator.GetRotatedPath(ReadOnlyPointList path, double spacing, double angle)
    {
        return Sample(path, spacing, angle, (x, y) => CreateRotation(x, y));
    }

    IEnumerable<Point2D> IGridCalculator.GetOffsetPath(ReadOnlyPointList path, double spacing, double angle)
    {
        return Sample(path, spacing, angle, (x, y) => CreateHexLayout(x, y));
    }

    /// <summary>
    /// Packs path, spacing, angle and factory into an object array and passes them, with the
    /// resource stream and a fixed key, to the invoker from ResourceLoader.CreateReader; the result
    /// is cast to a point sequence.
    /// </summary>
    private static IEnumerable<Point2D> Sample(ReadOnlyPointList path, double spacing, double angle, Func<double, double, Tuple<Func<double, double, double>, Func<double, double, double>>> layoutFactory)
    {
        object[] arguments = new object[4];
        arguments[0] = path;
        arguments[1] = spacing;
        arguments[2] = angle;
        arguments[3] = layoutFactory;
        return (IEnumerable<Point2D>)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e:M-RNOR", arguments);
    }

    /// <summary>
    /// Folds an angle in [0, 360) into [-45, 45): a quadrant remainder of 45 or more becomes its
    /// negative complement, so 60 and 150 give -30 while 120 gives 30.
    /// </summary>
    private static double NormalizeAngle(double angle)
    {
        double quadrantAngle = ReduceToQuadrant(angle);
        double result = quadrantAngle;
        if (Math.Abs(quadrantAngle) >= 45d)
        {
            result = -1 * Math.Sign(quadrantAngle) * (90d - Math.Abs(quadrantAngle));
        }
        return result;
    }

    /// <summary>
    /// Subtracts whole multiples of 90 to land in [0, 90); negative angles, angles of 360 or more
    /// and NaN match no branch and throw ArgumentException.
    /// </summary>
    private static double ReduceToQuadrant(double angle)
    {
        double reduced;
        if (angle >= 0d && angle < 90d)
        {
            reduced = angle;
        }
        else if (angle >= 90d && angle < 180d)
        {
            reduced = angle - 90d;
        }
        else if (angle >= 180d && angle < 270d)
        {
            reduced = angle - 180d;
        }
        else if (angle >= 270d && angle < 360d)
        {
            reduced = angle - 270d;
        }
        else
        {
            throw new ArgumentException(string.Format(StringResolver.ResolveString(-1973154482), angle), StringResolver.ResolveString(-1973154499));
        }
        return reduced;
    }

    /// <summary>
    /// Like Sample, delegates to the ResourceLoader invoker with its own key and casts the result
    /// to a pair of coordinate functions.
    /// </summary>
    private static Tuple<Func<double, double, double>, Func<double, double, double>> CreateRotation(double scale, double angle)
    {
        object[] arguments = new object[2];
        arguments[0] = scale;
        arguments[1] = angle;
        return (Tuple<Func<double, double, double>, Func<double, double, double>>)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e;s-RNUT", arguments);
    }

    private static Tuple<Func<double, double, double>, Func<double, double, double>> CreateHexLayout(double width, double angle)
    {
        object[] arguments = new object[2];
        arguments[0] = width;
        arguments[1] = angle;
        return (Tuple<Func<double, double, double>, Func<double, double, double>>)ResourceLoader.CreateReader().Invoke(ResourceLoader.GetResourceStream(), ",9e9;-RNp]", arguments);
    }

    /// <summary>
    /// Example with bounds 10 wide, spacing 2 and angle 30: the overhang is 10 × tan 30° ≈ 5.77,
    /// ceil(5.77 / 2) = 3, so the scan starts at column -5, and a nonzero angle widens the x range
    /// by twice |xAt(-5, 0)| on both sides.
    /// </summary>
    private static IEnumerable<Point2D> Sample(ReadOnlyPointList path, double spacing, double angle, Func<double, double, double> xAt, Func<double, double, double> yAt)
    {
        Rectangle2 bounds = GeometryExtensions5.ToShape(path);
        double tiltAngle = -1d * angle;
        double overhang = (bounds.GetMaxX() - bounds.GetMinX()) * Math.Abs(Math.Tan(tiltAngle * Math.PI / 180d));
        int column = -1 * (Convert.ToInt32(Math.Ceiling(overhang / spacing)) + 1) - 1;
        int row = 0;
        double margin = angle == 0d ? 0d : 2d * Math.Abs(xAt(column, row));
        double x = bounds.GetMinX() - margin;
        while (x <= bounds.GetMaxX() + margin)
        {
            row = 0;
            // Lowers the row until the layout puts it at or below zero, so each column starts no
            // higher than the bottom edge.
            while (yAt(column, row) > 0d)
            {
                row--;
            }
            double y = bounds.GetMinY() + yAt(column, row);
            // x is reset per column and again per row, so the outer test uses the x of the
            // column's last row.
            x = bounds.GetMinX() + xAt(column, row);
            while (y < bounds.GetMaxY())
            {
                x = bounds.GetMinX() + xAt(column, row);
                y = bounds.GetMinY() + yAt(column, row);
                Point2D point = new Point2D(x, y);
                // A point must be inside the bounding rectangle and inside the path with
                // tolerance; the row advances either way.
                if (GeometryExtensions.ContainsPoint(bounds, point) && GeometryExtensions5.ContainsPointWithTolerance(path, point))
                {
                    yield return point;
                }
                row++;
            }
            column++;
        }
    }

    private sealed class Rotator
    {
        public double Scale;
        public double Angle;

        /// <summary>
        /// Scales by Scale, then rotates counterclockwise by Angle degrees about the origin.
        /// </summary>
        internal double RotateXCoordinate(double x, double y)
        {
            return x * Scale * Math.Cos(Angle * Math.PI / 180d) - y * Scale * Math.Sin(Angle * Math.PI / 180d);
        }

        internal double RotateYCoordinate(double x, double y)
        {
            return x * Scale * Math.Sin(Angle * Math.PI / 180d) + y * Scale * Math.Cos(Angle * Math.PI / 180d);
        }
    }

    private sealed class HexLayout
    {
        public double Width;
        public double Angle;
        public double Height;

        /// <summary>
        /// Odd rows shift half a Width before rotation by Angle; C# keeps the sign of %, so
        /// negative odd rows shift by -Width / 2. Width 2, column 0, row 1, Angle 0 gives x = 1.
        /// </summary>
        internal double ComputeX(double column, double row)
        {
            return (column * Width + row % 2d * (Width / 2d)) * Math.Cos(Angle * Math.PI / 180d) - row * Height * Math.Sin(Angle * Math.PI / 180d);
        }

        internal double ComputeY(double column, double row)
        {
            return (column * Width + row % 2d * (Width / 2d)) * Math.Sin(Angle * Math.PI / 180d) + row * Height * Math.Cos(Angle * Math.PI / 180d);
        }
    }
}
