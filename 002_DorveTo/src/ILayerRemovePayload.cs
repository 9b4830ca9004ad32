/// <summary>
/// A layer was removed: the version is its handle, the code its name.
/// </summary>
internal interface ILayerRemovePayload : IVersionedItem, IPayloadReceiver
{
}
