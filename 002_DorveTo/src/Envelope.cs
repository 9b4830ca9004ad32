using System;

/// <summary>
/// Axis-aligned 3D bounding box, given by its minimum and maximum corner. Width, height and depth
/// are the extents along X, Y and Z.
/// </summary>
[Serializable]
internal sealed class Envelope : IEquatable<Envelope>
{
	private readonly double minX;
	private readonly double minY;
	private readonly double minZ;
	private readonly double maxX;
	private readonly double maxY;
	private readonly double maxZ;

	public Envelope(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
	{
		this.minX = minX;
		this.minY = minY;
		this.minZ = minZ;
		this.maxX = maxX;
		this.maxY = maxY;
		this.maxZ = maxZ;
	}

	public double GetMinX() { return minX; }

	public double GetMinY() { return minY; }

	public double GetMinZ() { return minZ; }

	public double GetMaxX() { return maxX; }

	public double GetMaxY() { return maxY; }

	public double GetMaxZ() { return maxZ; }

	public double GetSizeX() { return maxX - minX; }

	public double GetSizeY() { return maxY - minY; }

	public double GetSizeZ() { return maxZ - minZ; }

	public double GetWidth() { return GetSizeX(); }

	public double GetHeight() { return GetSizeY(); }

	public double GetDepth() { return GetSizeZ(); }

	public Vector32 GetCenter()
	{
		return new Vector32((minX + maxX) / 2d, (minY + maxY) / 2d, (minZ + maxZ) / 2d);
	}

	public bool Equals(Envelope other)
	{
		return other is object
			&& minX.Equals(other.minX) && minY.Equals(other.minY) && minZ.Equals(other.minZ)
			&& maxX.Equals(other.maxX) && maxY.Equals(other.maxY) && maxZ.Equals(other.maxZ);
	}

	public override bool Equals(object obj)
	{
		return Equals(obj as Envelope);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			int hash = minX.GetHashCode();
			hash = (hash * 397) ^ minY.GetHashCode();
			hash = (hash * 397) ^ minZ.GetHashCode();
			hash = (hash * 397) ^ maxX.GetHashCode();
			hash = (hash * 397) ^ maxY.GetHashCode();
			return (hash * 397) ^ maxZ.GetHashCode();
		}
	}

	public override string ToString()
	{
		return new Vector32(minX, minY, minZ) + " - " + new Vector32(maxX, maxY, maxZ);
	}
}
