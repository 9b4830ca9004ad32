/// <summary>
/// Geometric predicates of the triangulation: the orientation of three points and whether a fourth
/// lies inside their circumcircle, from the plain determinants.
/// </summary>
internal sealed class ProviderFactory2
{
    private static readonly ProviderFactory2 Default = new ProviderFactory2();

    public static ProviderFactory2 Create() => Default;

    /// <summary>
    /// Twice the signed area of the triangle a, b, c: positive when the corners run
    /// counter-clockwise, negative clockwise, zero on one line.
    /// </summary>
    public double Orientation(Point2D4 a, Point2D4 b, Point2D4 c)
    {
        return (a.X - c.X) * (b.Y - c.Y) - (a.Y - c.Y) * (b.X - c.X);
    }

    public double ComputerOrientation2d(Point2D4 a, Point2D4 b, Point2D4 c) => Orientation(a, b, c);

    /// <summary>
    /// Positive when d lies inside the circle through the counter-clockwise a, b, c, negative
    /// outside, zero on it.
    /// </summary>
    public double InCircle(Point2D4 a, Point2D4 b, Point2D4 c, Point2D4 d)
    {
        double adx = a.X - d.X, ady = a.Y - d.Y;
        double bdx = b.X - d.X, bdy = b.Y - d.Y;
        double cdx = c.X - d.X, cdy = c.Y - d.Y;
        double alift = adx * adx + ady * ady;
        double blift = bdx * bdx + bdy * bdy;
        double clift = cdx * cdx + cdy * cdy;
        return alift * (bdx * cdy - cdx * bdy)
            + blift * (cdx * ady - adx * cdy)
            + clift * (adx * bdy - bdx * ady);
    }
}
