using System;
using System.Globalization;

/// <summary>
/// Immutable 3D vector: the difference of two Vector32 points. Its length is the Euclidean norm.
/// </summary>
[Serializable]
internal readonly struct Vector33 : IPoint3D, IEquatable<Vector33>, IFormattable
{
	public Vector33(double x, double y, double z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	public double X { get; }

	public double Y { get; }

	public double Z { get; }

	public double Length
	{
		get { return Math.Sqrt((X * X) + (Y * Y) + (Z * Z)); }
	}

	public static Vector33 Zero
	{
		get { return new Vector33(0d, 0d, 0d); }
	}

	public static Vector33 operator +(Vector33 a, Vector33 b)
	{
		return new Vector33(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static Vector33 operator +(Vector33 a, Direction3D b)
	{
		return new Vector33(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static Vector33 operator -(Vector33 a, Vector33 b)
	{
		return new Vector33(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static Vector33 operator -(Vector33 a)
	{
		return new Vector33(-a.X, -a.Y, -a.Z);
	}

	public static Vector33 operator *(Vector33 a, double factor)
	{
		return new Vector33(a.X * factor, a.Y * factor, a.Z * factor);
	}

	public static Vector33 operator *(double factor, Vector33 a)
	{
		return new Vector33(a.X * factor, a.Y * factor, a.Z * factor);
	}

	public static Vector33 operator /(Vector33 a, double divisor)
	{
		return new Vector33(a.X / divisor, a.Y / divisor, a.Z / divisor);
	}

	public static bool operator ==(Vector33 a, Vector33 b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Vector33 a, Vector33 b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Vector33 other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
	}

	public override bool Equals(object obj)
	{
		return obj is Vector33 other && Equals(other);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			return (((X.GetHashCode() * 397) ^ Y.GetHashCode()) * 397) ^ Z.GetHashCode();
		}
	}

	public override string ToString()
	{
		return ToString(null, CultureInfo.InvariantCulture);
	}

	public string ToString(string format, IFormatProvider provider)
	{
		IFormatProvider p = provider ?? CultureInfo.InvariantCulture;
		return "(" + X.ToString(format, p) + "; " + Y.ToString(format, p) + "; " + Z.ToString(format, p) + ")";
	}
}
