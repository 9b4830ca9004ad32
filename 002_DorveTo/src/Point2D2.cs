/*
 * Stores a two-dimensional float point with value equality. Equals and both operators compare the
 * coordinates exactly, and the hash combines the coordinate hashes with XOR.
 */
using System;

internal struct Point2D2 : IEquatable<Point2D2>
{
    private float x;
    private float y;

    public float GetX() { return x; }
    internal void SetX(float x) { this.x = x; }

    public float GetY() { return y; }
    internal void SetY(float y) { this.y = y; }

    public static bool operator ==(Point2D2 left, Point2D2 right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(Point2D2 left, Point2D2 right)
    {
        return !left.Equals(right);
    }

    public override string ToString()
    {
        const string format = "({0}, {1})";
        return string.Format(format, GetX(), GetY());
    }

    public override int GetHashCode()
    {
        var xHash = GetX();
        var hash = xHash.GetHashCode();

        var yHash = GetY();
        // With XOR, swapped points such as (1, 2) and (2, 1) get the same hash, while Equals still
        // tells them apart.
        hash = hash ^ yHash.GetHashCode();

        return hash;
    }

    public override bool Equals(object obj)
    {
        if (obj is Point2D2)
        {
            return Equals((Point2D2)obj);
        }

        return false;
    }

    public bool Equals(Point2D2 other)
    {
        // Because floats are compared exactly, a NaN coordinate never equals itself, so such a
        // point is unequal to a copy of itself.
        if (GetX() != other.GetX())
        {
            return false;
        }

        return GetY() == other.GetY();
    }
}
