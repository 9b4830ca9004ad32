/*
 * Holds the items of a spatial index as a chain of linked nodes ordered in a sorted set. Each
 * node's weight comes from finder.ComputeArea over it and its two neighbours. The constructor
 * builds the chain and the initial weights. SwapNodes splices a node out of the chain and
 * re-weights and re-sorts its neighbours. The zs set of weights in use and the swapper segment
 * store are updated together with every splice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class PriorityNodeSet<T> where T : struct
{
	private readonly SortedSet<LinkedNode2<T>> members;
	private readonly HashSet<double> zs;
	private readonly SegmentIndex2 swapper;
	private readonly Random random;
	private readonly bool isCircular;
	private readonly ISpatialIndex<T> finder;

	public PriorityNodeSet(ISpatialIndex<T> fms)
	{
		finder = fms;
		var es = fms.GetItems().ToList();
		// The chain wraps, linking the first and last items, only when isCircular is set, and that
		// flag is taken from fms.IsEmpty().
		isCircular = fms.IsEmpty();
		members = new SortedSet<LinkedNode2<T>>(new NullLastComparer<T>());
		// The fixed seed makes the tie-breaking jitter in CalcZ identical between runs.
		random = new Random(9846312);
		zs = new HashSet<double>();
		swapper = new SegmentIndex2(50, 250);
		var nodeList = new List<LinkedNode2<T>>();
		for (var i = 0; i < es.Count; i++)
		{
			var p = es[i];

			var previousIndex = GetPrevIndex(i, -1, ref es);
			var nextIndex = GetPrevIndex(i, 1, ref es);
			var z = CalcZ(previousIndex == null ? default(T?) : es[previousIndex.Value],
				p,
				nextIndex == null ? default(T?) : es[nextIndex.Value]);
			if (z != null)
				zs.Add(z.Value);

			var n = new LinkedNode2<T>(z, p, fms);
			nodeList.Add(n);
		}

		// Links are crosswise: a node's next is the item before it in source order, and its
		// previous is the item after it. For A, B, C, B.GetNext() is A and B.GetPrevious() is C.
		for (var i = 0; i < nodeList.Count; i++)
		{
			var previousIndex = GetPrevIndex(i, -1, ref es);
			var nextIndex = GetPrevIndex(i, 1, ref es);
			var p = nodeList[i];
			p.SetNext(previousIndex == null ? default : nodeList[previousIndex.Value]);
			p.SetPrevious(nextIndex == null ? default : nodeList[nextIndex.Value]);
			var q = p.DistanceToNext();
			if (q != null)
				swapper.AddSite(q.Value);

			members.Add(p);
		}
	}

	public ISpatialIndex<T> GetSource()
	{
		return finder;
	}

	public int Count => members.Count;
	/// <summary>
	/// Dequeue and Peek return null once three nodes (circular) or two (open) or fewer remain.
	/// </summary>
	private int ElementCountToStopDistribution => isCircular ? 3 : 2;

	public LinkedNode2<T> Dequeue()
	{
		if (members.Count > ElementCountToStopDistribution)
		{
			var first = members.First();
			if (!members.Remove(first))
				throw new Exception(StringResolver.ResolveString(-1973030812));
			return first;
		}

		return null;
	}

	public LinkedNode2<T> Peek()
	{
		return members.Count > ElementCountToStopDistribution ? members.First() : null;
	}

	public void AddNode(LinkedNode2<T> sortedNode)
	{
		if (!members.Add(sortedNode))
			throw new Exception("INT.13.50.>4V");
	}

	/// <summary>
	/// Each neighbour's links are updated before GetZ recomputes its weight. Each neighbour is also
	/// removed from members before its weight changes and added back afterwards, because a
	/// SortedSet places an item when it is added and would not find it again under a changed key.
	/// </summary>
	public void SwapNodes(LinkedNode2<T> current)
	{
		var nextNode = current.GetNext();
		var previousNode = current.GetPrevious();
		if (nextNode == null || previousNode == null)
			throw new InvalidOperationException(
				"Could not swap because element does not have both previous and next element.");

		var r = current.DistanceToNext();
		if (r != null)
			swapper.RemoveSite(r.Value);

		var t = current.DistanceToPrevious();
		if (t != null)
			swapper.RemoveSite(t.Value);

		// The removed node's two segments are replaced in swapper by the single segment joining
		// its neighbours.
		swapper.AddSite(finder.GetSegment(nextNode.GetValue(), previousNode.GetValue()));

		nextNode.SetPrevious(previousNode);

		if (current.GetWeight() != null)
			zs.Remove(current.GetWeight().Value);

		if (nextNode.GetWeight() != null)
			if (!zs.Remove(nextNode.GetWeight().Value))
				throw new Exception("INT.13.50.>4W");

		if (!members.Remove(nextNode))
			throw new Exception("INT.13.50.>4X");

		nextNode.SetWeight(GetZ(nextNode));
		if (nextNode.GetWeight() != null)
			zs.Add(nextNode.GetWeight().Value);

		members.Add(nextNode);
		previousNode.SetNext(nextNode);
		if (previousNode.GetWeight() != null)
			zs.Remove(previousNode.GetWeight().Value);

		if (!members.Remove(previousNode))
			throw new Exception("INT.13.50.>4Y");

		previousNode.SetWeight(GetZ(previousNode));
		if (previousNode.GetWeight() != null)
			zs.Add(previousNode.GetWeight().Value);

		members.Add(previousNode);
	}

	public List<T> ToList()
	{
		// Needs at least one member, since First throws on an empty set. For A, B, C starting at
		// B, walking previous gives B, C, and the open case prepends A to give A, B, C.
		var t = members.First();
		var rc = new List<T> { t.GetValue() };
		for (var p = t.GetPrevious(); p != t && p != null; p = p.GetPrevious())
			rc.Add(p.GetValue());

		if (isCircular) return rc;
		for (var p = t.GetNext(); p != null; p = p.GetNext())
			rc.Insert(0, p.GetValue());

		return rc;
	}

	public bool ContainsWeight(PointPair2 pair)
	{
		return swapper.HasNearestSite(pair, false);
	}

	private double? CalcZ(T? p, T cc, T? n)
	{
		if (p == null || n == null) return default;
		var rc = finder.ComputeArea(p.Value, cc, n.Value);
		// Jitter below 0.00001 is added until the value is unused, so an area of 2.0 already in zs
		// might become 2.000003. The value is not recorded here; callers add it to zs.
		while (zs.Contains(rc))
		{
			rc += random.NextDouble() * 0.00001;
		}

		return rc;
	}

	private double? GetZ(LinkedNode2<T> node)
	{
		var c2 = node.GetValue();
		var next = node.GetNext();
		var nextDataNullable = next?.GetValue();
		var previous = node.GetPrevious();
		var previousDataNullable = previous?.GetValue();
		// Next is passed first because of the crosswise links, matching the argument order the
		// constructor uses.
		return CalcZ(nextDataNullable, c2, previousDataNullable);
	}

	/// <summary>
	/// Offsets i by j. In open mode an index out of range gives null, such as i = 0 with j = -1,
	/// which gives end items a null weight.
	/// </summary>
	private int? GetPrevIndex(int i, int j, ref List<T> es)
	{
		var index = j + i;
		if (isCircular) return IndexWrap.Wrap(index, es.Count);
		if (index < 0 || index >= es.Count) return null;

		return index;
	}
}
