/// <summary>
/// An item was loaded into the project's content.
/// </summary>
internal interface IGroupItem : IProjectItemOperation, IPayloadReceiver
{
}
