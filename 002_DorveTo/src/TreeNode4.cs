using System.Collections.Generic;

/// <summary>
/// A node of a polygon tree with its outline points and child nodes.
/// </summary>
internal class TreeNode4
{
	internal TreeNode4 parent;
	internal int index;
	internal JoinType joinType;
	internal OffsetEndType endType;
	private bool selected;
	internal List<PaintSource> items = new List<PaintSource>();
	internal List<TreeNode4> Children = new List<TreeNode4>();

	public TreeNode4()
	{
	}

	/// <summary>
	/// Each ancestor flips the result, so a root is even, its children odd and its grandchildren
	/// even again.
	/// </summary>
	private bool ComputeIsEvenDepth()
	{
		bool result = true;
		TreeNode4 node = parent;
		while (node != null)
		{
			result = !result;
			node = node.parent;
		}
		return result;
	}

	public int GetChildCount()
	{
		return Children.Count;
	}

	public List<PaintSource> GetItems()
	{
		return items;
	}

	internal void AddChild(TreeNode4 child)
	{
		int childIndex = Children.Count;
		Children.Add(child);
		// GetNextSibling relies on index matching the child's position in Children.
		child.parent = this;
		child.index = childIndex;
	}

	public TreeNode4 GetFirstChild()
	{
		if (Children.Count > 0)
		{
			return Children[0];
		}
		// A leaf returns its next sibling, or the next sibling of the nearest ancestor that has
		// one, so repeated calls walk the tree depth-first.
		return GetNextSibling();
	}

	internal TreeNode4 GetNextSibling()
	{
		if (parent == null)
		{
			return null;
		}
		if (index == parent.Children.Count - 1)
		{
			return parent.GetNextSibling();
		}
		return parent.Children[index + 1];
	}

	public List<TreeNode4> GetChildren()
	{
		return Children;
	}

	public TreeNode4 GetParent()
	{
		return parent;
	}

	public bool IsEvenDepth()
	{
		return ComputeIsEvenDepth();
	}

	public bool IsSelected()
	{
		return selected;
	}

	public void SetSelected(bool value)
	{
		selected = value;
	}
}
