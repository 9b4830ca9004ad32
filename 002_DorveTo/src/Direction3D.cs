using System;

/// <summary>
/// A unit vector in three dimensions: every way of making one scales the components to length 1.
/// </summary>
internal readonly struct Direction3D : IPoint3D, IEquatable<Direction3D>, IFormattable
{
    private Direction3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public double X { get; }

    public double Y { get; }

    public double Z { get; }

    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

    public static Direction3D UnitX() => new Direction3D(1d, 0d, 0d);

    public static Direction3D UnitY() => new Direction3D(0d, 1d, 0d);

    public static Direction3D UnitZ() => new Direction3D(0d, 0d, 1d);

    public static Direction3D FromComponents(double x, double y, double z) => Create(x, y, z);

    /// <summary>
    /// The unit vector along (x, y, z); a zero or non-finite vector has no direction and throws.
    /// </summary>
    public static Direction3D Create(double x, double y, double z)
    {
        Direction3D? result = TryCreate(x, y, z);
        if (result == null)
        {
            throw new ArgumentException("A zero-length vector has no direction.");
        }
        return result.Value;
    }

    /// <summary>
    /// The unit vector along (x, y, z), or null when the vector has no length.
    /// </summary>
    public static Direction3D? TryCreate(double x, double y, double z)
    {
        double length = Math.Sqrt(x * x + y * y + z * z);
        if (length <= 0d || double.IsNaN(length) || double.IsInfinity(length))
        {
            return null;
        }
        return new Direction3D(x / length, y / length, z / length);
    }

    public static Direction3D operator -(Direction3D a) => new Direction3D(-a.X, -a.Y, -a.Z);

    /// <summary>
    /// True when the other direction is this one, each component within the tolerance.
    /// </summary>
    public bool IsWithin(Direction3D other, double tolerance)
    {
        return Math.Abs(X - other.X) <= tolerance && Math.Abs(Y - other.Y) <= tolerance && Math.Abs(Z - other.Z) <= tolerance;
    }

    public bool Equals(Direction3D other) => X == other.X && Y == other.Y && Z == other.Z;

    public override bool Equals(object obj) => obj is Direction3D other && Equals(other);

    public override int GetHashCode() => (X, Y, Z).GetHashCode();

    public override string ToString() => ToString(null, null);

    public string ToString(string format, IFormatProvider provider)
    {
        return "(" + X.ToString(format, provider) + ", " + Y.ToString(format, provider) + ", " + Z.ToString(format, provider) + ")";
    }
}
