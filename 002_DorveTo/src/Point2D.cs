using System;
using System.Globalization;

/// <summary>
/// Immutable 2D point in world units (X easting, Y northing). Subtracting two points yields a
/// Vector2D; adding or subtracting a Vector2D yields a point. Equality is exact per component, so
/// points can be dictionary and set keys.
/// </summary>
[Serializable]
public readonly struct Point2D : IEquatable<Point2D>, IFormattable
{
	public readonly double X;

	public readonly double Y;

	public Point2D(double x, double y)
	{
		X = x;
		Y = y;
	}

	public static Point2D Zero()
	{
		return new Point2D(0d, 0d);
	}

	/// <summary>
	/// A point with NaN coordinates, used as "no point yet" before a search finds one.
	/// </summary>
	public static Point2D Invalid()
	{
		return new Point2D(double.NaN, double.NaN);
	}

	public static Point2D Empty()
	{
		return Invalid();
	}

	public static Point2D CreateEmpty()
	{
		return Invalid();
	}

	public bool IsNaN
	{
		get { return double.IsNaN(X) || double.IsNaN(Y); }
	}

	internal Vector32 ToPoint(double z)
	{
		return new Vector32(X, Y, z);
	}

	/// <summary>
	/// Tests each axis separately, a box check rather than a distance check; the comparison is
	/// strict, so a tolerance of zero is never close.
	/// </summary>
	public bool IsCloseTo(Point2D other, double tolerance)
	{
		if (tolerance < 0d)
		{
			throw new ArgumentException(nameof(tolerance));
		}
		return Math.Abs(other.X - X) < tolerance && Math.Abs(other.Y - Y) < tolerance;
	}

	public static Point2D operator +(Point2D p, Vector2D v)
	{
		return new Point2D(p.X + v.X, p.Y + v.Y);
	}

	public static Point2D operator -(Point2D p, Vector2D v)
	{
		return new Point2D(p.X - v.X, p.Y - v.Y);
	}

	public static Vector2D operator -(Point2D a, Point2D b)
	{
		return new Vector2D(a.X - b.X, a.Y - b.Y);
	}

	public static bool operator ==(Point2D a, Point2D b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Point2D a, Point2D b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Point2D other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y);
	}

	public override bool Equals(object obj)
	{
		return obj is Point2D other && Equals(other);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			return (X.GetHashCode() * 397) ^ Y.GetHashCode();
		}
	}

	public override string ToString()
	{
		return ToString(null, CultureInfo.InvariantCulture);
	}

	public string ToString(string format, IFormatProvider provider)
	{
		IFormatProvider p = provider ?? CultureInfo.InvariantCulture;
		return "(" + X.ToString(format, p) + "; " + Y.ToString(format, p) + ")";
	}
}
