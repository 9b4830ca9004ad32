/// <summary>
/// Geometry on Point2D4 values: area from three or four points, and interpolation over three
/// points. Its u and v are passed by ref, so implementations can read and update them. One overload
/// adds a ratio.
/// </summary>
internal interface IGeometryCalculator
{
    double ComputeArea(Point2D4 first, Point2D4 second, Point2D4 third);

    double ComputeArea(Point2D4 first, Point2D4 second, Point2D4 third, Point2D4 fourth);

    Point2D4 Interpolate(Point2D4 first, Point2D4 second, Point2D4 third, ref double u, ref double v);

    Point2D4 InterpolateWithRatio(Point2D4 first, Point2D4 second, Point2D4 third, ref double u, ref double v, double ratio);
}
