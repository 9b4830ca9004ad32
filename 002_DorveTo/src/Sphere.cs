/// <summary>
/// A ball in space: its centre and radius.
/// </summary>
internal sealed class Sphere
{
    private readonly Vector32 center;
    private readonly double radius;

    public Sphere(Vector32 center, double radius)
    {
        this.center = center;
        this.radius = radius;
    }

    public Vector32 GetCenter() => center;

    public double GetRadius() => radius;
}
