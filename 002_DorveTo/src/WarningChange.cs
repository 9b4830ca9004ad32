/// <summary>
/// A layer was removed: its handle and name.
/// </summary>
internal sealed class WarningChange : OrderedItemBase, ILayerRemovePayload, IVersionedItem, IPayloadReceiver
{
    public WarningChange(int id, string name) : base(id, name)
    {
    }

    protected override void Accept(MessageHandlerBase2 handler)
    {
        handler.Handle(this);
    }
}
