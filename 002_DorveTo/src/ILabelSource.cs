/// <summary>
/// An item whose label style a NodeVisitor can read and change.
/// </summary>
internal interface ILabelSource
{
    void Accept(NodeVisitor visitor);
}
