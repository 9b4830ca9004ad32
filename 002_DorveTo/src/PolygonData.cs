/// <summary>
/// Accumulates polygon data in lists of vertices, faces, points and markers plus two flags, handing
/// the lists out by reference so callers share the same instances. The Remove overloads all append:
/// a Polygon2 adds its vertices and edges, a face adds itself and optionally some of its features.
/// Insert overloads wrap a raw contour in a Polygon2 and forward to Remove. Count and GetBounds
/// read only the vertex list.
/// </summary>
internal sealed class PolygonData
	: IItemCollection
{
	private System.Collections.Generic.List<ScaledPoint> vertices;

	private System.Collections.Generic.List<Point2D4> points;

	private System.Collections.Generic.List<Marker> markers;

	private System.Collections.Generic.List<IFeatureSource> faces;

	private bool empty;

	private bool sorted;

	/// <summary>
	/// capacity presizes only the vertex list; recomputeNormals sets both flags to the same value.
	/// </summary>
	public PolygonData(int capacity = 0, bool recomputeNormals = false)
	{
		vertices = new System.Collections.Generic.List<ScaledPoint>(capacity);
		points = new System.Collections.Generic.List<Point2D4>();
		markers = new System.Collections.Generic.List<Marker>();
		faces = new System.Collections.Generic.List<IFeatureSource>();
		SetEmpty(recomputeNormals);
		SetSorted(recomputeNormals);
	}

	public System.Collections.Generic.List<ScaledPoint> GetFirstItems()
	{
		return vertices;
	}

	public System.Collections.Generic.List<Point2D4> GetThirdItems()
	{
		return points;
	}

	public System.Collections.Generic.List<Marker> GetFourthItems()
	{
		return markers;
	}

	public System.Collections.Generic.List<IFeatureSource> GetSecondItems()
	{
		return faces;
	}

	public bool IsEmpty()
	{
		return empty;
	}

	public void SetEmpty(bool value)
	{
		empty = value;
	}

	public bool IsSorted()
	{
		return sorted;
	}

	public void SetSorted(bool value)
	{
		sorted = value;
	}

	public int Count
	{
		get
		{
			return vertices.Count;
		}
	}

	[System.ObsoleteAttribute("Use polygon.Add(contour) method instead.")]
	public void Insert(System.Collections.Generic.IEnumerable<ScaledPoint> contour, int numberOfVerticesToSkip = 0, bool addContourWalls = false, bool useLeftHandNormals = false)
	{
		Remove(new Polygon2(contour, numberOfVerticesToSkip, useLeftHandNormals), addContourWalls);
	}

	[System.ObsoleteAttribute("Use polygon.Add(contour) method instead.")]
	public void Insert(System.Collections.Generic.IEnumerable<ScaledPoint> contour, int numberOfVerticesToSkip, Point2D4 point)
	{
		Remove(new Polygon2(contour, numberOfVerticesToSkip), point);
	}

	public Bounds GetBounds()
	{
		Bounds bounds = new Bounds();
		// Each vertex is cast to Point2D4; Cast throws InvalidCastException for any element that
		// cannot be.
		bounds.Include(System.Linq.Enumerable.Cast<Point2D4>(vertices));
		return bounds;
	}

	public void Remove(ScaledPoint vertex)
	{
		vertices.Add(vertex);
	}

	/// <summary>
	/// With addWallVertices, features 0 and 1 of the face follow it, in that order.
	/// </summary>
	public void Remove(IFeatureSource face, bool addWallVertices = false)
	{
		faces.Add(face);

		if (addWallVertices)
		{
			vertices.Add(face.GetFeature(0));
			vertices.Add(face.GetFeature(1));
		}
	}

	public void Remove(IFeatureSource face, int vertexIndex)
	{
		faces.Add(face);
		vertices.Add(face.GetFeature(vertexIndex));
	}

	public void Remove(Polygon2 contour, bool addContourWalls = false)
	{
		if (addContourWalls)
		{
			// The contour goes to the point overload with a representative point from
			// GetRepresentativePoint(5, 2e-05), adding vertices, edges and that point.
			Remove(contour, contour.GetRepresentativePoint(5, 2e-05));
		}
		else
		{
			vertices.AddRange(contour.GetVertices());
			faces.AddRange(contour.GetEdges());
		}
	}

	public void Remove(Polygon2 contour, Point2D4 point)
	{
		vertices.AddRange(contour.GetVertices());
		faces.AddRange(contour.GetEdges());
		points.Add(point);
	}
}
