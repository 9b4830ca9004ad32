using System;

/// <summary>
/// A mutable 2D vertex of the triangulation and layout code. Subclasses add links and kinds; two
/// vertices compare equal by == when their coordinates are equal.
/// </summary>
internal class Point2D4 : IEquatable<Point2D4>
{
	public double X;

	public double Y;

	/// <summary>
	/// A marker the caller attaches to the vertex (boundary id, scale level); 0 when unset.
	/// </summary>
	public int Label;

	public Point2D4()
		: this(0d, 0d, 0)
	{
	}

	public Point2D4(double x, double y)
		: this(x, y, 0)
	{
	}

	public Point2D4(double x, double y, int label)
	{
		X = x;
		Y = y;
		Label = label;
	}

	public double GetX()
	{
		return X;
	}

	public void SetX(double x)
	{
		X = x;
	}

	public double GetY()
	{
		return Y;
	}

	public void SetY(double y)
	{
		Y = y;
	}

	/// <summary>
	/// Handles null on either side so that == never throws.
	/// </summary>
	public static bool operator ==(Point2D4 a, Point2D4 b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if (a is null || b is null)
		{
			return false;
		}
		return a.Equals(b);
	}

	public static bool operator !=(Point2D4 a, Point2D4 b)
	{
		return !(a == b);
	}

	public bool Equals(Point2D4 other)
	{
		return other is object && X.Equals(other.X) && Y.Equals(other.Y);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Point2D4);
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
