/*
 * Walks the cursors around the vertex of a given point and yields each cursor's previous vertex or
 * its mesh. Both enumerators fill the one shared list lazily, on the first MoveNext, so one
 * enumeration must finish before another starts.
 */
using System.Collections.Generic;

internal sealed class CycleWalker
{
	private List<Cursor2> cursors = new List<Cursor2>();

	public CycleWalker(ITriangleSource includePolys)
	{
		// Called only for its effect; the source itself is not kept.
		includePolys.MakeVertexMap();
	}

	public IEnumerable<ScaledPoint> EnumerateVertices(ScaledPoint source)
	{
		this.CollectCursors(source, true);
		foreach (Cursor2 item in this.cursors)
		{
			yield return item.GetPrevVertex();
		}
	}

	public IEnumerable<IScalarSettings> EnumerateFaces(ScaledPoint source)
	{
		this.CollectCursors(source, false);
		foreach (Cursor2 item in this.cursors)
		{
			yield return item.Mesh;
		}
	}

	private void CollectCursors(ScaledPoint source, bool includeBtmIntersect)
	{
		this.cursors.Clear();
		Cursor2 start = source.Cursor;
		Cursor2 k = default(Cursor2);
		Cursor2 k2 = default(Cursor2);
		start.CopyTo(ref k);
		// Walks forward until it returns to the start cursor or reaches one whose Id is -1.
		while (k.Mesh.Id != -1)
		{
			this.cursors.Add(k);
			k.CopyTo(ref k2);
			k.MovePrevOpposite();
			if (k.IsSameEdge(start))
			{
				break;
			}
		}
		// Reaching a mesh with Id -1 means the forward walk stopped before it wrapped. The walk
		// then restarts at the start cursor, goes the other way and prepends each cursor, so the
		// list runs from one edge of the fan to the other.
		if (k.Mesh.Id == -1)
		{
			start.CopyTo(ref k);
			if (includeBtmIntersect)
			{
				k2.MoveNext();
				this.cursors.Add(k2);
			}
			k.MoveOppositeNext();
			while (k.Mesh.Id != -1)
			{
				this.cursors.Insert(0, k);
				k.MoveOppositeNext();
				if (k.IsSameEdge(start))
				{
					break;
				}
			}
		}
	}
}
