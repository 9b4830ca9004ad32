using System;

/// <summary>
/// A triangle of an indexed mesh: the indexes of its three corners in the mesh's vertex list.
/// </summary>
[Serializable]
internal readonly struct LineRecord : IEquatable<LineRecord>
{
	public LineRecord(int vertexAIndex, int vertexBIndex, int vertexCIndex)
	{
		VertexAIndex = vertexAIndex;
		VertexBIndex = vertexBIndex;
		VertexCIndex = vertexCIndex;
	}

	public int VertexAIndex { get; }

	public int VertexBIndex { get; }

	public int VertexCIndex { get; }

	public bool Equals(LineRecord other)
	{
		return VertexAIndex == other.VertexAIndex && VertexBIndex == other.VertexBIndex && VertexCIndex == other.VertexCIndex;
	}

	public override bool Equals(object obj) => obj is LineRecord other && Equals(other);

	public override int GetHashCode()
	{
		unchecked
		{
			return (((VertexAIndex * 397) ^ VertexBIndex) * 397) ^ VertexCIndex;
		}
	}
}
