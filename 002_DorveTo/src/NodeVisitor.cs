/// <summary>
/// Abstract visitor with only two Visit overloads: IColorLayer and ICompositeItem.
/// </summary>
internal abstract class NodeVisitor
{
    public abstract void Visit(IColorLayer layer);

    public abstract void Visit(ICompositeItem item);
}
