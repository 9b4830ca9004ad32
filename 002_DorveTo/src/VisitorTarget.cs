/// <summary>
/// A layer became the current one: its handle and name.
/// </summary>
internal sealed class VisitorTarget : OrderedItemBase, ILayerRenamePayload, IVersionedItem, IPayloadReceiver
{
    public VisitorTarget(int id, string name) : base(id, name)
    {
    }

    protected override void Accept(MessageHandlerBase2 handler)
    {
        handler.Handle(this);
    }
}
