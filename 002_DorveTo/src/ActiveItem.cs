/// <summary>
/// An item was removed.
/// </summary>
internal interface ActiveItem : IProjectItemOperation, IPayloadReceiver
{
}
