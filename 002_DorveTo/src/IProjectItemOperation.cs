/*
 * Payload receiver describing one item operation by its context, index and operation type.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

internal interface IProjectItemOperation : IPayloadReceiver
{
	IPropertyProvider GetItemContext();

	int GetIndex();

	ProjectItemOperationType GetOperationType();
}
