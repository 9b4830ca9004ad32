using System;

/// <summary>
/// Mutable pair of doubles used as a matrix row or column, readable by name or by index 0 (X) and
/// 1 (Y).
/// </summary>
[Serializable]
internal struct Vector22 : IEquatable<Vector22>
{
	public double X;

	public double Y;

	public static readonly Vector22 Zero = new Vector22(0d, 0d);

	public static readonly Vector22 UnitX = new Vector22(1d, 0d);

	public static readonly Vector22 UnitY = new Vector22(0d, 1d);

	public Vector22(double x, double y)
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// Index 0 is X and index 1 is Y; any other index throws.
	/// </summary>
	public double this[int index]
	{
		get
		{
			switch (index)
			{
				case 0:
					return X;
				case 1:
					return Y;
			}
			throw new IndexOutOfRangeException();
		}
		set
		{
			switch (index)
			{
				case 0:
					X = value;
					return;
				case 1:
					Y = value;
					return;
			}
			throw new IndexOutOfRangeException();
		}
	}

	public static Vector22 operator +(Vector22 a, Vector22 b)
	{
		return new Vector22(a.X + b.X, a.Y + b.Y);
	}

	public static Vector22 operator -(Vector22 a, Vector22 b)
	{
		return new Vector22(a.X - b.X, a.Y - b.Y);
	}

	public static Vector22 operator *(Vector22 a, double factor)
	{
		return new Vector22(a.X * factor, a.Y * factor);
	}

	public static bool operator ==(Vector22 a, Vector22 b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Vector22 a, Vector22 b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Vector22 other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y);
	}

	public override bool Equals(object obj)
	{
		return obj is Vector22 other && Equals(other);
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
