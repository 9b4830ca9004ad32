using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Which selected items the editing modes accept. Lines (stroke-style outlines and styled open
/// lines) are the primary items; vertex editing also takes points and point symbols.
/// </summary>
internal static class SelectionRules
{
    /// <summary>
    /// Z interpolation edits the vertices of a line of either kind.
    /// </summary>
    public static bool IsPrimaryItem(IPropertyProvider item)
    {
        return item is IStrokeStyleProvider || item is IStyledItem;
    }

    /// <summary>
    /// The offset line is drawn beside a line of either kind.
    /// </summary>
    public static bool IsPrimaryItemOfList(IPropertyProvider item)
    {
        return IsPrimaryItem(item);
    }

    /// <summary>
    /// On-terrain, XY and Z editing take exactly one node whose item they can hide and redraw.
    /// </summary>
    public static bool IsSpecialSelection(IReadOnlyList<ITreeNode> nodes)
    {
        return nodes.Count == 1 && IsSpecialSelection(nodes[0]);
    }

    public static bool IsSpecialSelection(ITreeNode node)
    {
        var item = node.SelectedItem;
        if (item is IPointSymbol)
        {
            // A point symbol is edited through its first selected child item.
            var children = node.GetItems();
            return children != null && children.Any();
        }
        return IsPrimaryItem(item) || item is PointElement;
    }

    /// <summary>
    /// Line splitting takes exactly one line, of either kind.
    /// </summary>
    public static bool IsSingleTypedSelection(IReadOnlyList<ITreeNode> nodes)
    {
        return nodes.Count == 1 && IsPrimaryItem(nodes[0].SelectedItem);
    }
}
