/*
 * A 2D point tied to a LayoutNode link, and ToString formats its id.
 */
using System.Collections.Generic;

internal sealed class SegmentNode : Point2D4
{
	internal LayoutNode link;

	// The node's number, which the graph's checks and mirror lookup key on.
	internal int id;

	public SegmentNode(double x, double y, LayoutNode node)
		: base(x, y)
	{
		link = node;
	}

	public LayoutNode GetLink()
	{
		return link;
	}

	public void SetLink(LayoutNode node)
	{
		link = node;
	}

	/// <summary>
	/// Lazily yields the link first, then each parent's sibling in turn. It stops before the first
	/// node back at the starting depth, and the link is read only when enumeration begins.
	/// </summary>
	public IEnumerable<LayoutNode> GetLinks()
	{
		var current = GetLink();
		var depth = current.GetDepth();
		do
		{
			yield return current;
			current = current.GetParent().GetSibling();
		}
		while (current.GetDepth() != depth);
	}

	public override string ToString()
	{
		return string.Format(StringResolver.ResolveString(-1973034125), id);
	}
}
