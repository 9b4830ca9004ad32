/*
 * Abstract base for project item operations that stores an item context and an index. It forwards
 * the explicit IPayloadReceiver.Accept call to a protected Accept, so subclasses supply only the
 * operation type and the message handling.
 */
using DorveTo.Core.Common.Domain.ProjectContent;

internal abstract class OperationHandler : IProjectItemOperation, IPayloadReceiver
{
	private readonly IPropertyProvider itemContext;
	private readonly int index;

	public abstract ProjectItemOperationType GetOperationType();

	protected abstract void Accept(MessageHandlerBase2 message);

	public OperationHandler(IPropertyProvider itemContext, int index)
	{
		this.itemContext = itemContext;
		this.index = index;
	}

	public IPropertyProvider GetItemContext()
	{
		return itemContext;
	}

	public int GetIndex()
	{
		return index;
	}

	void IPayloadReceiver.Accept(MessageHandlerBase2 message)
	{
		Accept(message);
	}
}
