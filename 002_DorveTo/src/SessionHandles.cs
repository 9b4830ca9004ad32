/// <summary>
/// Mutable holder of two TreeNode2 references and a PaintSource.
/// </summary>
internal sealed class SessionHandles
{
    internal TreeNode2 PrimaryHandle;
    internal TreeNode2 SecondaryHandle;
    internal PaintSource Source;
}
