using System.Collections.Generic;

/// <summary>
/// A triangle mesh as a vertex list and triangles that index into it.
/// </summary>
internal sealed class IndexedMesh
{
	public IndexedMesh(IReadOnlyList<Vector32> vertices, IReadOnlyList<LineRecord> triangles)
	{
		Vertices = vertices;
		Triangles = triangles;
	}

	/// <summary>
	/// Each triangle gets its own three vertices, in order; shared corners are not merged (see
	/// MeshExtensions.WeldDuplicateVertices).
	/// </summary>
	public IndexedMesh(IEnumerable<Triangle> triangles)
	{
		var vertices = new List<Vector32>();
		var faces = new List<LineRecord>();
		foreach (Triangle triangle in triangles)
		{
			int first = vertices.Count;
			vertices.Add(triangle.First());
			vertices.Add(triangle.Second());
			vertices.Add(triangle.Third());
			faces.Add(new LineRecord(first, first + 1, first + 2));
		}
		Vertices = vertices;
		Triangles = faces;
	}

	public IReadOnlyList<Vector32> Vertices { get; }

	public IReadOnlyList<LineRecord> Triangles { get; }
}
