using System;

/// <summary>
/// A triangle seen from above: its corners, its unit normal, its plan bounds, and the edge dot
/// products that barycentric interpolation in plan needs, computed once.
/// </summary>
internal sealed class Projection : IEquatable<Projection>
{
    private readonly Triangle triangle;
    private readonly Vector2D firstEdge;
    private readonly Vector2D secondEdge;
    private readonly double dot00;
    private readonly double dot01;
    private readonly double dot11;
    private readonly double inverseDenominator;

    public Projection(Triangle triangle)
    {
        this.triangle = triangle;
        Vector32 a = triangle.First();
        Vector32 b = triangle.Second();
        Vector32 c = triangle.Third();
        firstEdge = new Vector2D(b.X - a.X, b.Y - a.Y);
        secondEdge = new Vector2D(c.X - a.X, c.Y - a.Y);
        dot00 = firstEdge.X * firstEdge.X + firstEdge.Y * firstEdge.Y;
        dot01 = firstEdge.X * secondEdge.X + firstEdge.Y * secondEdge.Y;
        dot11 = secondEdge.X * secondEdge.X + secondEdge.Y * secondEdge.Y;
        // A triangle that is a line in plan has no barycentric weights: its denominator is zero
        // and the weights come out infinite or NaN, so no point is found inside it.
        inverseDenominator = 1d / (dot00 * dot11 - dot01 * dot01);
    }

    public Triangle GetTriangle() => triangle;

    public Vector32 GetFirstCorner() => triangle.First();

    public Vector32 GetSecondCorner() => triangle.Second();

    public Vector32 GetThirdCorner() => triangle.Third();

    public Vector32 GetVertexA() => triangle.First();

    public Vector32 GetVertexB() => triangle.Second();

    public Vector32 GetVertexC() => triangle.Third();

    public Vector2D GetFirstEdge() => firstEdge;

    public Vector2D GetSecondEdge() => secondEdge;

    public double GetDot00() => dot00;

    public double GetDot01() => dot01;

    public double GetDot11() => dot11;

    public double GetInverseDenominator() => inverseDenominator;

    /// <summary>
    /// The unit normal (b - a) x (c - a); it points up for corners counter-clockwise in plan.
    /// </summary>
    public Direction3D GetNormal()
    {
        Vector32 a = triangle.First();
        Vector32 b = triangle.Second();
        Vector32 c = triangle.Third();
        double ux = b.X - a.X, uy = b.Y - a.Y, uz = b.Z - a.Z;
        double vx = c.X - a.X, vy = c.Y - a.Y, vz = c.Z - a.Z;
        return Direction3D.Create(uy * vz - uz * vy, uz * vx - ux * vz, ux * vy - uy * vx);
    }

    /// <summary>
    /// The plan rectangle that holds the three corners.
    /// </summary>
    public Rectangle2 GetBounds()
    {
        Vector32 a = triangle.First();
        Vector32 b = triangle.Second();
        Vector32 c = triangle.Third();
        return new Rectangle2(
            Math.Min(a.X, Math.Min(b.X, c.X)),
            Math.Min(a.Y, Math.Min(b.Y, c.Y)),
            Math.Max(a.X, Math.Max(b.X, c.X)),
            Math.Max(a.Y, Math.Max(b.Y, c.Y)));
    }

    public bool Equals(Projection other)
    {
        return other != null
            && triangle.First() == other.triangle.First()
            && triangle.Second() == other.triangle.Second()
            && triangle.Third() == other.triangle.Third();
    }

    public override bool Equals(object obj) => Equals(obj as Projection);

    public override int GetHashCode() => (triangle.First(), triangle.Second(), triangle.Third()).GetHashCode();
}
