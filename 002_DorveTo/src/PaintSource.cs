/// <summary>
/// A point on the integer grid that the polygon offset and clipping code works on: coordinates
/// scaled and rounded to whole numbers.
/// </summary>
internal struct PaintSource
{
    public long X;
    public long Y;

    public PaintSource(long x, long y)
    {
        X = x;
        Y = y;
    }
}
