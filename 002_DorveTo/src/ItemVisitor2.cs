/// <summary>
/// Abstract visitor with fifteen Visit overloads, one per visited type, every one abstract, so a
/// subclass must implement each. C# chooses the overload at compile time from the argument's static
/// type, not its runtime type.
/// </summary>
internal abstract class ItemVisitor2
{
    public abstract void Visit(PointElement element);

    public abstract void Visit(IStyledItem item);

    public abstract void Visit(IStrokeStyleProvider provider);

    public abstract void Visit(IMarkerStyle style);

    public abstract void Visit(ITerrainSource source);

    public abstract void Visit(IDocumentModel2 model);

    public abstract void Visit(IScalableItem item);

    public abstract void Visit(IColorLayer layer);

    public abstract void Visit(AccountEvent accountEvent);

    public abstract void Visit(PositionItem item);

    public abstract void Visit(ICompositeItem item);

    public abstract void Visit(IScopedItem item);

    public abstract void Visit(IPointSymbol symbol);

    public abstract void Visit(IStyledLayer layer);

    public abstract void Visit(AreaResult result);
}
