/// <summary>
/// Synchronous visitor with eight abstract Visit overloads. Subclasses implement each one, and the
/// overload is chosen by the compile-time type of the argument.
/// </summary>
internal abstract class ItemVisitorBase2
{
    public abstract void Visit(PointElement item);
    public abstract void Visit(IPointSymbol item);
    public abstract void Visit(IMarkerStyle item);
    public abstract void Visit(IStyledItem item);
    public abstract void Visit(IStrokeStyleProvider item);
    public abstract void Visit(HighlightFeature item);
    public abstract void Visit(IScopedItem item);
    public abstract void Visit(IStyledLayer item);
}
