using System;
using System.Globalization;

/// <summary>
/// Immutable 3D point. Subtracting two points yields a Vector33; adding or subtracting a Vector33
/// or Direction3D yields a point.
/// </summary>
[Serializable]
internal struct Vector32 : IEquatable<Vector32>, IFormattable
{
	public readonly double X;

	public readonly double Y;

	public readonly double Z;

	private static readonly Vector32 _zero = new Vector32(0d, 0d, 0d);

	private static readonly Vector32 _nan = new Vector32(double.NaN, double.NaN, double.NaN);

	public static Vector32 GetZero()
	{
		return _zero;
	}

	public static Vector32 GetNaN()
	{
		return _nan;
	}

	/// <summary>
	/// True when any single component is NaN, not only when all three are.
	/// </summary>
	public bool IsNan
	{
		get
		{
			return double.IsNaN(X) || double.IsNaN(Y) || double.IsNaN(Z);
		}
	}

	public Vector32(double x, double y, double z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	public static Vector32 operator +(Vector32 a, Vector33 b)
	{
		return new Vector32(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static Vector32 operator +(Vector32 a, Direction3D b)
	{
		return new Vector32(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static Vector32 operator -(Vector32 a, Vector33 b)
	{
		return new Vector32(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static Vector32 operator -(Vector32 a, Direction3D b)
	{
		return new Vector32(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static Vector33 operator -(Vector32 a, Vector32 b)
	{
		return new Vector33(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	/// <summary>
	/// Equality is exact per component via double.Equals, so NaN equals NaN here, unlike the ==
	/// operator on raw doubles.
	/// </summary>
	public static bool operator ==(Vector32 a, Vector32 b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Vector32 a, Vector32 b)
	{
		return !a.Equals(b);
	}

	public override string ToString()
	{
		return ToString(null, CultureInfo.InvariantCulture);
	}

	public string FormatWithProvider(IFormatProvider provider)
	{
		return ToString(null, provider);
	}

	/// <summary>
	/// The separator between coordinates is switched when it would match the culture's decimal
	/// separator, so output stays splittable in any culture.
	/// </summary>
	public string ToString(string format, IFormatProvider provider = null)
	{
		// A null provider falls back to the invariant culture, matching the parameterless
		// ToString.
		NumberFormatInfo numberFormat = provider != null ? NumberFormatInfo.GetInstance(provider) : CultureInfo.InvariantCulture.NumberFormat;
		string separator = numberFormat.NumberDecimalSeparator == StringResolver.ResolveString(-1973331041)
			? StringResolver.ResolveString(-1973308909)
			: StringResolver.ResolveString(-1973331041);
		return string.Format(
			StringResolver.ResolveString(-1973033283),
			X.ToString(format, numberFormat),
			separator,
			Y.ToString(format, numberFormat),
			Z.ToString(format, numberFormat));
	}

	/// <summary>
	/// Tests each axis separately, a box check rather than a distance check; the comparison is
	/// strict, so within of zero is never near.
	/// </summary>
	public bool IsNear(Vector32 point, double within)
	{
		if (within < 0d)
		{
			throw new ArgumentException(StringResolver.ResolveString(-1973029883));
		}
		return Math.Abs(point.X - X) < within
			&& Math.Abs(point.Y - Y) < within
			&& Math.Abs(point.Z - Z) < within;
	}

	public bool Equals(Vector32 other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
	}

	public override bool Equals(object other)
	{
		if (other is Vector32)
		{
			return Equals((Vector32)other);
		}
		return false;
	}

	public override int GetHashCode()
	{
		return HashCombiner.Combine<double, double, double>(X, Y, Z);
	}
}
