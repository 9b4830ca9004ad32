/*
 * Wraps a snapshot of the given points in a read-only list. ToList copies the sequence once, so
 * later changes to the source do not show.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ReadOnlyPointList : IReadOnlyList<Point2D>, IReadOnlyCollection<Point2D>, IEnumerable<Point2D>, System.Collections.IEnumerable
{
	private readonly List<Point2D> points;

	public int Count => this.points.Count;

	public Point2D this[int index] => this.points[index];

	internal ReadOnlyPointList(IEnumerable<Point2D> collection)
	{
		this.points = collection.ToList();
	}

	public IEnumerator<Point2D> GetEnumerator()
	{
		// The cast boxes the list's struct enumerator.
		return (IEnumerator<Point2D>)this.points.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
