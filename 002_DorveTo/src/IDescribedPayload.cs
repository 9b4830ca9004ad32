/// <summary>
/// Combines IVersionedItem and IPayloadReceiver and adds a description string getter.
/// </summary>
internal interface IDescribedPayload : IVersionedItem, IPayloadReceiver
{
    string GetDescription();
}
