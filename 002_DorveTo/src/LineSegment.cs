using System;

/// <summary>
/// A 3D segment between two points. This is an ordered pair, so (A, B) and (B, A) are not equal.
/// </summary>
[Serializable]
internal readonly struct LineSegment : IEquatable<LineSegment>
{
	public readonly Vector32 start;

	public readonly Vector32 end;

	public LineSegment(Vector32 start, Vector32 end)
	{
		this.start = start;
		this.end = end;
	}

	/// <summary>
	/// The 3D length of the segment.
	/// </summary>
	public double ComputeDistance()
	{
		return (end - start).Length;
	}

	/// <summary>
	/// The unit direction from start to end; throws for a segment of zero length.
	/// </summary>
	public Direction3D ComputeBearing()
	{
		Vector33 d = end - start;
		return Direction3D.Create(d.X, d.Y, d.Z);
	}

	public static bool operator ==(LineSegment a, LineSegment b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(LineSegment a, LineSegment b)
	{
		return !a.Equals(b);
	}

	public bool Equals(LineSegment other)
	{
		return start.Equals(other.start) && end.Equals(other.end);
	}

	public override bool Equals(object obj)
	{
		return obj is LineSegment other && Equals(other);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			return (start.GetHashCode() * 397) ^ end.GetHashCode();
		}
	}

	public override string ToString()
	{
		return start + " - " + end;
	}
}
