/// <summary>
/// Forwards every visited element to an entity visitor.
/// </summary>
internal sealed class EventForwarder : ItemVisitor2
{
    private readonly IEntityVisitor visitor;

    /// <summary>
    /// The visitor is stored as given and used on every visit.
    /// </summary>
    public EventForwarder(IEntityVisitor visitor)
    {
        this.visitor = visitor;
    }

    public override void Visit(PointElement element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IStyledItem element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IStrokeStyleProvider element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IMarkerStyle element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IScalableItem element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    /// <summary>
    /// Named differently from the Visit overloads but forwards the same way; keep it when adding or
    /// renaming overrides, or layer elements stop reaching the handler.
    /// </summary>
    public override void __nf01fa6eeff8863e324850f37(IColorLayer element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(AccountEvent element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(PositionItem element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void __ndfe63eec8b06e3883e12e95f(ICompositeItem element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IScopedItem element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IPointSymbol element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IStyledLayer element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void __n21bba5aa694aedec209043df(AreaResult element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(ITerrainSource element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }

    public override void Visit(IDocumentModel2 element)
    {
        this.visitor.__n53edc3dcd009715725768c3f(element);
    }
}
