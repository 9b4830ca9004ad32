/// <summary>
/// Mutable pair of double coordinates, built from values, from another PointD, or from a
/// PaintSource's X and Y.
/// </summary>
internal struct PointD
{
    public double X;
    public double Y;

    public PointD(double x = 0d, double y = 0d)
    {
        X = x;
        Y = y;
    }

    public PointD(PointD other)
    {
        X = other.X;
        Y = other.Y;
    }

    public PointD(PaintSource source)
    {
        X = source.X;
        Y = source.Y;
    }
}
