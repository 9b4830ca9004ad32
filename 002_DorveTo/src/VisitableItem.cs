/// <summary>
/// Item whose Accept hands itself to the handler's Handle method, completing a visitor step.
/// </summary>
internal sealed class VisitableItem : OrderedItemBase, IAcceptor, IVersionedItem, IPayloadReceiver
{
    public VisitableItem(int id, string name) : base(id, name)
    {
    }

    protected override void Accept(MessageHandlerBase2 handler)
    {
        handler.Handle(this);
    }
}
