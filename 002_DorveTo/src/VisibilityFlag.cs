/// <summary>
/// The change of whether the project shows its layers.
/// </summary>
internal sealed class VisibilityFlag : IVisibleItem2, IPayloadReceiver
{
    public VisibilityFlag(bool isVisible)
    {
        this.IsVisible = isVisible;
    }

    public bool IsVisible { get; }

    void IPayloadReceiver.Accept(MessageHandlerBase2 handler)
    {
        handler.Handle(this);
    }
}
