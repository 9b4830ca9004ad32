/// <summary>
/// Abstract base holding a version number and code fixed at construction. The explicit
/// IPayloadReceiver.Accept forwards to the protected abstract Accept that subclasses implement.
/// </summary>
internal abstract class OrderedItemBase : IVersionedItem, IPayloadReceiver
{
    private readonly int version;

    private readonly string code;

    public OrderedItemBase(int version, string code)
    {
        this.version = version;
        this.code = code;
    }

    public int GetVersion()
    {
        return this.version;
    }

    public string GetCode()
    {
        return this.code;
    }

    protected abstract void Accept(MessageHandlerBase2 handler);

    void IPayloadReceiver.Accept(MessageHandlerBase2 handler)
    {
        this.Accept(handler);
    }
}
