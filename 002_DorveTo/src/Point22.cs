using System;

/// <summary>
/// Mutable 2D float vector used by the curve and rendering code.
/// </summary>
[Serializable]
internal struct Point22 : IEquatable<Point22>
{
	public float X;

	public float Y;

	public Point22(float x, float y)
	{
		X = x;
		Y = y;
	}

	public float Length()
	{
		return (float)Math.Sqrt((X * X) + (Y * Y));
	}

	/// <summary>
	/// The vector scaled to length one; a zero vector gives NaN components.
	/// </summary>
	public Point22 Normalized()
	{
		float length = Length();
		return new Point22(X / length, Y / length);
	}

	/// <summary>
	/// The vector turned a quarter turn counter-clockwise: (x, y) becomes (-y, x).
	/// </summary>
	public static Point22 Perpendicular(Point22 v)
	{
		return new Point22(-v.Y, v.X);
	}

	public static Point22 operator +(Point22 a, Point22 b)
	{
		return new Point22(a.X + b.X, a.Y + b.Y);
	}

	public static Point22 operator -(Point22 a, Point22 b)
	{
		return new Point22(a.X - b.X, a.Y - b.Y);
	}

	public static Point22 operator -(Point22 a)
	{
		return new Point22(-a.X, -a.Y);
	}

	public static Point22 operator *(Point22 a, float factor)
	{
		return new Point22(a.X * factor, a.Y * factor);
	}

	public static Point22 operator *(float factor, Point22 a)
	{
		return new Point22(a.X * factor, a.Y * factor);
	}

	public static Point22 operator /(Point22 a, float divisor)
	{
		return new Point22(a.X / divisor, a.Y / divisor);
	}

	public static bool operator ==(Point22 a, Point22 b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Point22 a, Point22 b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Point22 other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y);
	}

	public override bool Equals(object obj)
	{
		return obj is Point22 other && Equals(other);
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
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}; {1})", X, Y);
	}
}
