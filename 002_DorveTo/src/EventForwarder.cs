/// <summary>
/// Forwards every visited element to an entity visitor.
/// </summary>
internal sealed class EventForwarder : ItemVisitor2
{
    /// <summary>
    /// This is the receiver for every element this class visits; each Visit overload hands its
    /// element to this visitor's Remove method.
    /// </summary>
    private readonly IEntityVisitor visitor;

    public EventForwarder(IEntityVisitor visitor)
    {
        // A null visitor is accepted here and only surfaces as a NullReferenceException on the
        // first Visit call.
        this.visitor = visitor;
    }

    public override void Visit(PointElement element)
    {
        // Overload resolution on Remove uses the declared parameter type of this Visit overload,
        // so which Remove runs is fixed at compile time and not by the element's runtime type.
        this.visitor.Remove(element);
    }

    public override void Visit(IStyledItem element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IStrokeStyleProvider element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IMarkerStyle element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IScalableItem element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IColorLayer element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(AccountEvent element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(PositionItem element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(ICompositeItem element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IScopedItem element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IPointSymbol element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IStyledLayer element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(AreaResult element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(ITerrainSource element)
    {
        this.visitor.Remove(element);
    }

    public override void Visit(IDocumentModel2 element)
    {
        // This overload forwards in the same way as the others. No overload filters, transforms or
        // returns anything, so the visitor alone decides the effect.
        this.visitor.Remove(element);
    }
}
