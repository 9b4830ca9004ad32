/// <summary>
/// Declares an abstract handler with ten Handle overloads, one per item type; the compiler picks
/// the overload from the argument's static type, and every concrete subclass must implement all
/// ten.
/// </summary>
internal abstract class MessageHandlerBase2
{
    public abstract void Handle(IVisibleItem2 item);

    public abstract void Handle(IAcceptor item);

    public abstract void Handle(ILayerRemovePayload item);

    public abstract void Handle(IDescribedPayload item);

    public abstract void Handle(ILayerRenamePayload item);

    public abstract void Handle(IProjectItemHandler item);

    public abstract void Handle(IPropertyDescriptor item);

    public abstract void Handle(IGroupItem item);

    public abstract void Handle(ActiveItem item);

    public abstract void Handle(IItemHandle item);
}
