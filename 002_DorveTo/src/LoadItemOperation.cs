/*
 * Represents the Load operation on a project item, which hands itself to a message handler for
 * processing.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

internal sealed class LoadItemOperation : OperationHandler, IGroupItem, IProjectItemOperation, IPayloadReceiver
{
	public LoadItemOperation(IPropertyProvider itemContext, int index) : base(itemContext, index)
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public override ProjectItemOperationType GetOperationType()
	{
		return ProjectItemOperationType.Load;
	}

	protected override void Accept(MessageHandlerBase2 handler)
	{
		// Passing this picks the handler's Handle overload for LoadItemOperation.
		handler.Handle(this);
	}
}
