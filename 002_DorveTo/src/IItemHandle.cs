/// <summary>
/// An item was unloaded from the project's content.
/// </summary>
internal interface IItemHandle : IProjectItemOperation, IPayloadReceiver
{
}
