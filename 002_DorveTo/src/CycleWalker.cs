using System.Collections.Generic;

/// <summary>
/// Collects the cursors around a vertex into one shared list. Each enumeration refills it, so two
/// enumerations running together overwrite each other's cursors.
/// </summary>
internal sealed class CycleWalker
{
	private List<Cursor2> cursors = new List<Cursor2>();

	public CycleWalker(ITriangleSource includePolys)
	{
		includePolys.xsw();
	}

	public IEnumerable<ScaledPoint> EnumerateVertices(ScaledPoint source)
	{
		this.CollectCursors(source, true);
		foreach (Cursor2 item in this.cursors)
		{
			yield return item.bhni();
		}
	}

	public IEnumerable<IScalarSettings> EnumerateFaces(ScaledPoint source)
	{
		this.CollectCursors(source, false);
		foreach (Cursor2 item in this.cursors)
		{
			yield return item.bhms;
		}
	}

	private void CollectCursors(ScaledPoint source, bool includeBtmIntersect)
	{
		this.cursors.Clear();
		Cursor2 atml = source.atml;
		Cursor2 k = default(Cursor2);
		Cursor2 k2 = default(Cursor2);
		atml.bhnk(ref k);
		// Walks forward until it returns to the start cursor or reaches one whose ynv is -1.
		while (k.bhms.ynv != -1)
		{
			this.cursors.Add(k);
			k.bhnk(ref k2);
			k.bhnb();
			if (k.bhnl(atml))
			{
				break;
			}
		}
		// Reaching -1 means the walk did not close a loop, so it walks backward from the start.
		// Inserting at index 0 keeps the collected cursors in walking order.
		if (k.bhms.ynv == -1)
		{
			atml.bhnk(ref k);
			// Only the vertex walk adds the cursor found at the edge.
			if (includeBtmIntersect)
			{
				k2.bhmz();
				this.cursors.Add(k2);
			}
			k.bhnc();
			while (k.bhms.ynv != -1)
			{
				this.cursors.Insert(0, k);
				k.bhnc();
				if (k.bhnl(atml))
				{
					break;
				}
			}
		}
	}
}
