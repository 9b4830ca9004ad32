/// <summary>
/// A rectangle turned about its centre: the centre, the width and height along its own axes, and
/// the turn from the x axis.
/// </summary>
internal sealed class OrientedBox
{
    private readonly Point2D center;
    private readonly Vector2D size;
    private readonly Angle rotation;

    public OrientedBox(Point2D center, Vector2D size, Angle rotation)
    {
        this.center = center;
        this.size = size;
        this.rotation = rotation;
    }

    public double GetArea()
    {
        return size.X * size.Y;
    }
}
