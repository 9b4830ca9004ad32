/*
 * Presents an ItemList as a spatial index over Vector32 points, turning them into Point2D values
 * and passing area and vertex listing to helpers. It reports itself non-empty whatever the list
 * holds.
 */
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Generic;

internal class GeometryPointAdapter : ISpatialIndex<Vector32>
{
	private readonly ItemList items;
	public GeometryPointAdapter(ItemList layer)
	{
		this.items = layer;
	}

	public bool IsEmpty()
	{
		return false;
	}

	public PointPair2 GetSegment(Vector32 a, Vector32 b)
	{
		return new PointPair2(new Point2D(a.X, a.Y), new Point2D(b.X, b.Y));
	}

	public Point2D GetNearest(Vector32 a)
	{
		return GeometryHelper.ToPoint2D(a);
	}

	public virtual double ComputeArea(Vector32 a, Vector32 b, Vector32 c)
	{
		return TriangleGeometry.Area(a, b, c);
	}

	public IEnumerable<Vector32> GetItems()
	{
		return GeometryExtensions4.ToVertexList(this.items);
	}
}
