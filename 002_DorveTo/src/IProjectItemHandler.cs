/// <summary>
/// An item was created.
/// </summary>
internal interface IProjectItemHandler : IProjectItemOperation, IPayloadReceiver
{
}
