/// <summary>
/// A layer was added: the version is its handle, the code its name.
/// </summary>
internal interface IAcceptor : IVersionedItem, IPayloadReceiver
{
}
