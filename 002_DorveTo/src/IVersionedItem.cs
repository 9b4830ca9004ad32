/// <summary>
/// Payload receiver that also exposes an integer version and a string code.
/// </summary>
internal interface IVersionedItem : IPayloadReceiver
{
    int GetVersion();
    string GetCode();
}
