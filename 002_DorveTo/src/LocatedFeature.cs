/// <summary>
/// A ray of the 3D view in single precision: where it starts and which way it points.
/// </summary>
internal sealed class LocatedFeature
{
    private readonly Vector34 location;
    private readonly Vector34 direction;

    public LocatedFeature(Vector34 location, Vector34 direction)
    {
        this.location = location;
        this.direction = direction;
    }

    public Vector34 GetLocation() => location;

    public Vector34 GetDirection() => direction;
}
