using System;

/// <summary>
/// Mutable 3D float vector of the rendering code (positions, normals, colours).
/// </summary>
[Serializable]
internal struct Vector34 : IEquatable<Vector34>
{
	public float X;

	public float Y;

	public float Z;

	public static readonly Vector34 Zero = new Vector34(0f, 0f, 0f);

	public static readonly Vector34 UnitX = new Vector34(1f, 0f, 0f);

	public static readonly Vector34 UnitY = new Vector34(0f, 1f, 0f);

	public static readonly Vector34 UnitZ = new Vector34(0f, 0f, 1f);

	/// <summary>
	/// Stands for a missing texture coordinate of a mesh corner.
	/// </summary>
	public static readonly Vector34 NoEuclidVectorFlag = Zero;

	/// <summary>
	/// Stands for a missing normal of a mesh corner.
	/// </summary>
	public static readonly Vector34 NoNormalFlag = Zero;

	public Vector34(float x, float y, float z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	public float Length()
	{
		return (float)Math.Sqrt(LengthSquared());
	}

	public float LengthSquared()
	{
		return (X * X) + (Y * Y) + (Z * Z);
	}

	/// <summary>
	/// Scales this vector to length one in place; a zero vector gets NaN components.
	/// </summary>
	public void Normalize()
	{
		float length = Length();
		X /= length;
		Y /= length;
		Z /= length;
	}

	public Vector34 Normalized()
	{
		Vector34 copy = this;
		copy.Normalize();
		return copy;
	}

	/// <summary>
	/// The X and Z components as a 2D vector (the ground plane of the scene).
	/// </summary>
	public Point22 ToXZ()
	{
		return new Point22(X, Z);
	}

	public static float Dot(Vector34 a, Vector34 b)
	{
		return (a.X * b.X) + (a.Y * b.Y) + (a.Z * b.Z);
	}

	public static Vector34 Cross(Vector34 a, Vector34 b)
	{
		return new Vector34((a.Y * b.Z) - (a.Z * b.Y), (a.Z * b.X) - (a.X * b.Z), (a.X * b.Y) - (a.Y * b.X));
	}

	/// <summary>
	/// The angle between two vectors in radians, from 0 to π.
	/// </summary>
	public static float AngleBetween(Vector34 a, Vector34 b)
	{
		float cos = Dot(a, b) / (a.Length() * b.Length());
		return (float)Math.Acos(Math.Max(-1f, Math.Min(1f, cos)));
	}

	public static Vector34 operator +(Vector34 a, Vector34 b)
	{
		return new Vector34(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static Vector34 operator -(Vector34 a, Vector34 b)
	{
		return new Vector34(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static Vector34 operator -(Vector34 a)
	{
		return new Vector34(-a.X, -a.Y, -a.Z);
	}

	public static Vector34 operator *(Vector34 a, float factor)
	{
		return new Vector34(a.X * factor, a.Y * factor, a.Z * factor);
	}

	public static Vector34 operator *(float factor, Vector34 a)
	{
		return new Vector34(a.X * factor, a.Y * factor, a.Z * factor);
	}

	public static Vector34 operator /(Vector34 a, float divisor)
	{
		return new Vector34(a.X / divisor, a.Y / divisor, a.Z / divisor);
	}

	public static bool operator ==(Vector34 a, Vector34 b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(Vector34 a, Vector34 b)
	{
		return !a.Equals(b);
	}

	public bool Equals(Vector34 other)
	{
		return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
	}

	public override bool Equals(object obj)
	{
		return obj is Vector34 other && Equals(other);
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
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}; {1}; {2})", X, Y, Z);
	}
}
