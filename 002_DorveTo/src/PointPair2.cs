/*
 * An immutable segment from Start to End between two distinct 2D points, with length, bearing,
 * shifting by a vector and value equality. Order matters: a pair and its reverse are not equal.
 */
using System;

internal struct PointPair2 : IEquatable<PointPair2>
{
	public readonly Point2D Start;
	public readonly Point2D End;

	public PointPair2(Point2D start, Point2D end)
	{
		// Coincident points are rejected here. A default(PointPair2) skips the constructor and so
		// also skips this check.
		if (start == end)
		{
			throw new ArgumentException(StringResolver.ResolveString(-1973030228));
		}

		this.Start = start;
		this.End   = end;
	}

	public double Length()
	{
		return GeometryHelper.Distance(this.Start, this.End);
	}

	public UnitVector2 Bearing()
	{
		return GeometryHelper.Direction(this.Start, this.End);
	}

	public static bool operator ==(PointPair2 left, PointPair2 right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(PointPair2 left, PointPair2 right)
	{
		return !left.Equals(right);
	}

	public static PointPair2 operator +(Vector2D offset, PointPair2 pair)
	{
		// Shifting builds the result through the constructor, so the shifted endpoints are checked
		// again.
		return new PointPair2(pair.Start + offset, pair.End + offset);
	}

	public static PointPair2 operator +(PointPair2 pair, Vector2D offset)
	{
		return offset + pair;
	}

	public static PointPair2 operator -(PointPair2 pair, Vector2D offset)
	{
		// Subtraction reuses addition with the negated offset.
		return pair + -offset;
	}

	public override string ToString()
	{
		return string.Format(StringResolver.ResolveString(-1973030292), this.Start, this.End);
	}

	public bool Equals(PointPair2 other)
	{
		return this.Start.Equals(other.Start) && this.End.Equals(other.End);
	}

	public override bool Equals(object obj)
	{
		if (obj == null) return false;

		return obj is PointPair2 other && this.Equals(other);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// Start is multiplied by 397 before the XOR so that swapping Start and End usually
			// changes the hash. The unchecked block lets the product wrap instead of throwing.
			return (this.Start.GetHashCode() * 397) ^ this.End.GetHashCode();
		}
	}
}
