using System;
using System.Globalization;

/// <summary>
/// Immutable 2D vector (a difference of two Point2D values). As an IScaleProvider it gives its X
/// and Y components and, as the third value, its length, the same way UnitVector2 gives a length
/// of one.
/// </summary>
[Serializable]
public readonly struct Vector2D : IEquatable<Vector2D>, IFormattable, IScaleProvider
{
	public readonly double X;

	public readonly double Y;

	public Vector2D(double x, double y)
	{
		X = x;
		Y = y;
	}

	public double GetScaleX()
	{
		return X;
	}

	public double GetScaleY()
	{
		return Y;
	}

	/// <summary>
	/// The length of the vector.
	/// </summary>
	public double GetScaleZ()
	{
		return GetLength();
	}

	public double GetX()
	{
		return X;
	}

	public double GetY()
	{
		return Y;
	}

	public double GetLength()
	{
		return Math.Sqrt((X * X) + (Y * Y));
	}

	/// <summary>
	/// True when the vector points the same way as the direction: its normalized form equals the
	/// direction within a small tolerance. A zero vector is parallel to nothing.
	/// </summary>
	public bool IsParallelTo(UnitVector2 direction)
	{
		UnitVector2? own = UnitVector2.TryNormalize(X, Y);
		return own.HasValue && own.Value.IsWithin(direction, 1e-9);
	}

	public static Vector2D operator +(Vector2D a, Vector2D b)
	{
		return new Vector2D(a.X + b.X, a.Y + b.Y);
	}

	public static Vector2D operator -(Vector2D a, Vector2D b)
	{
		return new Vector2D(a.X - b.X, a.Y - b.Y);
	}

	public static Vector2D operator -(Vector2D a)
	{
		return new Vector2D(-a.X, -a.Y);
	}

	public static Vector2D operator *(Vector2D a, double factor)
	{
		return new Vector2D(a.X * factor, a.Y * factor);
	}

	public static Vector2D operator *(double factor, Vector2D a)
	{
		return new Vector2D(a.X * factor, a.Y * factor);
	}

	public static Vector2D operator /(Vector2D a, double divisor)
	{
		return new Vector2D(a.X / divisor, a.Y / divisor);
	}

	public static bool operator ==(Vector2D a, Vector2D b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Vector2D a, Vector2D b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Vector2D other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y);
	}

	public override bool Equals(object obj)
	{
		return obj is Vector2D other && Equals(other);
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
