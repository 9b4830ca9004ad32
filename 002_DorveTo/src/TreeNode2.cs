/// <summary>
/// Binary tree node with left and right children, a PaintSource item and a stored height.
/// </summary>
internal sealed class TreeNode2
{
	internal int Height;
	internal PaintSource Item;
	internal TreeNode2 Left;
	internal TreeNode2 Right;
}
