/// <summary>
/// A layer became the current one: the version is its handle, the code its name.
/// </summary>
internal interface ILayerRenamePayload : IVersionedItem, IPayloadReceiver
{
}
