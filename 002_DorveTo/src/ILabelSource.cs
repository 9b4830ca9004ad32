/// <summary>
/// An item that the node visitors can visit.
/// </summary>
internal interface ILabelSource
{
    void Accept(NodeVisitor visitor);
}
