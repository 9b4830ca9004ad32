/// <summary>
/// Single Accept method taking a MessageHandlerBase2 handler and returning nothing.
/// </summary>
internal interface IPayloadReceiver
{
    void Accept(MessageHandlerBase2 handler);
}
