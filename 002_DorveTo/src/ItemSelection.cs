/*
 * Pairs a selected property provider with an optional set of flag providers, where a null set is
 * distinct from an empty one. ContainsNode treats another ItemSelection as matching when it has
 * the same selected item reference and the same set. MergeWith combines two selections that share
 * a selected item.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class ItemSelection : ITreeNode
{
    private HashSet<IFlagProvider2> items;
    private readonly IPropertyProvider selectedItem;

    public ItemSelection(IPropertyProvider selectedItem, IEnumerable<IFlagProvider2> items)
    {
        this.selectedItem = selectedItem;
        this.items = items == null ? null : new HashSet<IFlagProvider2>(items);
    }

    public IPropertyProvider SelectedItem
    {
        get { return selectedItem; }
    }

    IReadOnlyCollection<IFlagProvider2> ITreeNode.GetItems()
    {
        return items;
    }

    public bool ContainsNode(ITreeNode node)
    {
        var other = node as ItemSelection;
        if (other == null)
        {
            return false;
        }
        if (SelectedItem == other.SelectedItem)
        {
            if (items == null && other.items == null)
            {
                return true;
            }
            // Equal counts plus a union no larger than this set mean both sets hold the same
            // members under the set's comparer. For example, {a, b} and {a, c} union to three
            // members and fail.
            if (items != null && other.items != null && items.Count == other.items.Count && items.Union(other.items).Count() == items.Count)
            {
                return true;
            }
        }
        return false;
    }

    ITreeNode ITreeNode.MergeWith(ITreeNode node)
    {
        // Different selected items cannot merge, and null reports that to the caller.
        if (SelectedItem != node.SelectedItem)
        {
            return null;
        }
        // A null set on either side makes the merged set null as well.
        if (items == null || node.GetItems() == null)
        {
            return new ItemSelection(SelectedItem, null);
        }
        var merged = new HashSet<IFlagProvider2>(items);
        foreach (IFlagProvider2 item in node.GetItems())
        {
            merged.Add(item);
        }
        return new ItemSelection(SelectedItem, merged);
    }
}
