/// <summary>
/// Tree node fields: depth, two flags, a TreeNode parent, TreeNode2 children and a payload.
/// </summary>
internal sealed class TreeNode
{
    internal int Depth;
    internal bool IsLeaf;
    internal bool IsExpanded;
    internal TreeNode Parent;
    internal TreeNode2 Left;
    internal TreeNode2 Right;
    internal TreePayload Payload;
}
